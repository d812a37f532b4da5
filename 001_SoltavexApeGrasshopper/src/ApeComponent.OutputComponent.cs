/*
 * Bakes a tree of adaptive-part geometry into Rhino as a block placed on a chosen plane, with
 * optional metadata. Each solve stores the plane transform, the block name and the metadata in
 * fields, split into instance and definition groups. It also sends a copy of the geometry, moved
 * from the plane into world XY, to output E and lists the document's analysis findings on Out.
 * Both BakeGeometry overloads read those fields later, so a bake uses whatever the latest solve
 * left. Deleting any IStatusAwareObject from the document forces a new solve.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Grasshopper.Components;
using Soltavex.Ape.Grasshopper.Helpers;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper;
using ApeCommon.MetaData;
using ApeCommon.Grasshopper;
using Serilog;

namespace Soltavex.Ape.Grasshopper
{
    public class ApeOutputComponent : GH_Component, IStatusAwareObject
    {
        /// <summary>
        /// Set from input N on each solve and passed to AddToDocument as the block name; null until
        /// the first successful solve.
        /// </summary>
        private string NameOfBlock;
        public override Guid ComponentGuid => GHElement.OutputComponentID;
        protected override Bitmap Icon { get { return Properties.Resources.release_Output; } }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        private bool EventsRegistered { get; set; }
        /// <summary>
        /// Maps world XY onto BasePlane. Solve uses its inverse to localize geometry and bake uses
        /// it to place the block. For example, a plane at origin (10,0,0) gives a +10 x shift, so
        /// its inverse moves a point at (12,0,0) to (2,0,0).
        /// </summary>
        private Transform BlockTransform = Transform.Identity;
        private Plane BasePlane = Plane.WorldXY;

        /// <summary>
        /// Replaced on each solve from the M input; AddMetaDataToBlock writes it onto the baked
        /// block instance.
        /// </summary>
        public IEnumerable<IApeMetaData> InstanceMetaData = new List<IApeMetaData>();
        /// <summary>
        /// Replaced on each solve from the M input; AddMetaDataToBlock writes it onto the
        /// instance's block definition.
        /// </summary>
        public IEnumerable<IApeMetaData> DefinitionMetaData = new List<IApeMetaData>();

        List<ApeGHElementObject> NestedElements = new List<ApeGHElementObject>();

        public ApeOutputComponent()
          : base("Ape Bake", "Ape Bake", "Adaptive Parts Environment Bake (Ape Bake) \nBake the given adaptive components to Rhino.", GlobalVariables.CategoryName, "Elements")
        {
        }

        /// <summary>
        /// Removing the handler before adding it keeps ObjectsDeleted from being subscribed twice
        /// on the same document.
        /// </summary>
        private void RegisterEvents(GH_Document document)
        {
            if (!EventsRegistered) /// The event must be registered only once
            {
                document.ObjectsDeleted -= Document_ObjectsDeleted;
                document.ObjectsDeleted += Document_ObjectsDeleted;
                document.ContextChanged += Document_ContextChanged;
                EventsRegistered = true;
            }
        }

        /// <summary>
        /// Once the document reaches the Loaded context, the deletion handler is dropped and the
        /// flag cleared, so the next SolveInstance registers it again.
        /// </summary>
        private void Document_ContextChanged(object sender, GH_DocContextEventArgs e)
        {
            if (e.Context == GH_DocumentContext.Loaded)
                DeregisterEvents(e.Document);
        }

        private void DeregisterEvents(GH_Document document)
        {
            if (EventsRegistered)
            {
                document.ObjectsDeleted -= Document_ObjectsDeleted;
                EventsRegistered = false;
            }
        }

        /// <summary>
        /// Stops at the first IStatusAwareObject in the deleted set, so deleting several such
        /// objects expires this component only once. Other instances of this component count too.
        /// </summary>
        private void Document_ObjectsDeleted(object sender, GH_DocObjectEventArgs e)
        {
            if (e.Objects.Count > 0)
            {
                foreach (var obj in e.Objects)
                {
                    if (obj is IStatusAwareObject)
                    {
                        ExpireSolution(true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Registers only when a canvas exists; otherwise SolveInstance registers on its first run.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            if (!EventsRegistered && Instances.ActiveCanvas != null)
            {
                RegisterEvents(document);
            }
        }

        private List<IGH_DocumentObject> GetInputComponentsInDoc(GH_Document document)
        {
            // Matches by component GUID; the list is empty when no input component is present.
            return document.Objects.Where(x => x.ComponentGuid == GHElement.InputComponentID)?.ToList();
        }

        private ApeAuthorComponent GetAuthorComponentInDoc(GH_Document document)
        {
            // Returns null when the document has no author component or the match is not an
            // ApeAuthorComponent.
            var resultComponent = document.Objects
                .Where(x => x.ComponentGuid == ApeAuthorComponent.GetId())
                ?.FirstOrDefault();

            return resultComponent as ApeAuthorComponent;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new ApeGeometryObjectParam(Category, SubCategory), "Objects", "O", "Adaptive Part objects ready to be baked to Rhino", GH_ParamAccess.tree);
            // The empty default means GetData for this input normally succeeds even when nothing
            // is connected.
            pManager.AddTextParameter("Name", "N", "Name of the Adaptive Part after baking. If name already exists, a counter will be added to the name", GH_ParamAccess.item, "");
            pManager.AddPlaneParameter("Plane", "P", "Plane where the Adaptive Part will be baked", GH_ParamAccess.item, Plane.WorldXY);
            var idx = pManager.AddParameter(new ApeMetaDataObjectParam(Category, SubCategory), "MetaData", "M", "Optional MetaData to add to the Adaptive Part", GH_ParamAccess.tree);
            pManager[idx].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Out", "Out", "List of errors", GH_ParamAccess.list);
            pManager.AddParameter(new ApeGeometryObjectParam(Category, SubCategory), "Element", "E", "Adaptive Part element", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!EventsRegistered && OnPingDocument() != null)
            {
                RegisterEvents(OnPingDocument());
            }

            GH_Structure<ApeGeometryObjectGoo> GeometryList = new GH_Structure<ApeGeometryObjectGoo>();
            GH_Plane PlaneInput = null;
            GH_String BlockNameInput = null;
            GH_Structure<ApeMetaDataGoo> MetaDataList = new GH_Structure<ApeMetaDataGoo>();

            // Without the object tree the solve stops and sets no outputs.
            if (!DA.GetDataTree(0, out GeometryList))
            {
                return;
            }

            if (!DA.GetData(1, ref BlockNameInput))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Block name cannot be null");
                return;
            }
            if (!DA.GetData(2, ref PlaneInput))
            {
                return;
            }
            // The return value is ignored because the metadata input is optional.
            DA.GetDataTree(3, out MetaDataList);
            

            ApeMetaDataGoo.DispatchByType(MetaDataList, out IEnumerable<IApeMetaData> instanceMetaData, out IEnumerable<IApeMetaData> definitionMetaData);
            InstanceMetaData = instanceMetaData;
            DefinitionMetaData = definitionMetaData;
            BasePlane = PlaneInput.Value;
            BlockTransform = Transform.PlaneToPlane(Plane.WorldXY, BasePlane);
            NameOfBlock = BlockNameInput.Value;
            // The inverse carries geometry from the base plane's frame back to world XY, so the
            // block content is stored relative to the plane.
            BlockTransform.TryGetInverse(out Transform inverseBlockTransform);

            NestedElements.Clear();
            // The loop replaces values in this copy, which is the tree later set on output E.
            GeometryList = GeometryList.Duplicate();
            foreach (var obj in GeometryList)
            {
                if (obj is ApeGeometryObjectGoo apeGeometry)
                {
                    // An item with null geometry and a non-null element is warned about as nested.
                    // One where both are null passes through silently.
                    if (apeGeometry.Value.Geometry != null)
                    {
                        GeometryBase geo = apeGeometry.Value.Geometry.Duplicate();
                        geo.Transform(inverseBlockTransform);
                        // The tree sent to output E holds this localized geometry, not the input
                        // positions; a new object keeps the shared input object unchanged.
                        apeGeometry.Value = new ApeGeometryObject { Geometry = geo, Attributes = apeGeometry.Value.Attributes };
                    }
                    else if (!apeGeometry.IsElementNull())
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Nested ape blocks not supported yet!");
                    }
                }
                else
                {
                    // Reached for items that are not ApeGeometryObjectGoo, including null entries.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Contains null values");
                }
            }

            DA.SetDataTree(1, GeometryList);
            var doc = OnPingDocument();
            var errors = new List<GH_String>();
            // Analysis runs only when the component is in a document; otherwise Out gets an empty
            // list.
            if (doc != null)
            {
                CheckForValidity(out errors);
            }
            DA.SetDataList(0, errors);
        }

        /// <summary>
        /// Returns the first restricted component that has any Ape Output component downstream,
        /// which need not be this one; null otherwise. Both bake overloads refuse to bake when this
        /// is non-null.
        /// </summary>
        public RestrictedComponent CheckForRestrictedComponent(GH_Document doc)
        {
            foreach (var comp in doc.Objects)
            {
                var result = RestrictedComponentsServer.GetRestrictedComponent(comp);
                if (result == null) continue;
                var activeObject = comp as IGH_ActiveObject;
                if (activeObject == null) continue;
                var downstreamComponents = doc.FindAllDownstreamObjects(activeObject);
                var outputComponent = downstreamComponents.Where(x => x.ComponentGuid == GHElement.OutputComponentID)?.FirstOrDefault();
                if (outputComponent != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The whole document is analysed on every solve, from the messages of its current
        /// solution. Findings are reported only when the definition is not OK for build, and only
        /// those with a message.
        /// </summary>
        private void CheckForValidity(out List<GH_String> errors)
        {
            var settings = new AnalysisSettings(true, true, true, true, true, false, false, false);
            var analyzer = new GHFileAnalysis(OnPingDocument(), settings);
            analyzer.RunAnalysis(false);
            errors = new List<GH_String>();

            if (!analyzer.Result.OKForBuild)
            {
                foreach (var error in analyzer.Result.AnalysisFindings)
                {
                    // Each finding with a message is raised on this component at its own level.
                    // Findings at warning or error level then block baking, because the bake
                    // checks this component's message level.
                    var message = error.GetErrorMessage(out GH_RuntimeMessageLevel messageLevel);
                    if (message != null)
                    {
                        AddRuntimeMessage(messageLevel, message);
                        errors.Add(new GH_String(message));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the id is not found or the object is not a block instance. Instance
        /// metadata goes on the instance and definition metadata on its definition.
        /// </summary>
        private void AddMetaDataToBlock(RhinoDoc doc, Guid instanceObjectId)
        {
            var rhObj = doc.Objects.FindId(instanceObjectId);
            if (rhObj == null) return;
            if (rhObj is InstanceObject instanceObject)
            {
                ApeMetaDataTable instanceTable = new ApeMetaDataTable(InstanceMetaData);
                ApeMetaDataTable definitionTable = new ApeMetaDataTable(DefinitionMetaData);
                instanceTable.AddInformationTo(instanceObject);
                definitionTable.AddInformationTo(instanceObject.InstanceDefinition);
            }
        }

        /// <summary>
        /// Looks up a plug-in by GUID and calls CreationAllowed on it dynamically. A missing
        /// plug-in, or any exception from the call, yields false; exceptions are logged.
        /// </summary>
        private bool HasLicense()
        {
            try
            {
                dynamic obj = PlugIn.Find(Guid.Parse("15608752-1e6b-4673-a6ce-6eb2aff6e09f"));
                if (obj != null)
                {
                    return obj.CreationAllowed();
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Error(e, "Output Component Failed to Check License: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Bakes with default object attributes. The license and restricted-component checks come
        /// first and show a dialog when they fail.
        /// </summary>
        public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        {
            if (!HasLicense())
            {
                Rhino.UI.Dialogs.ShowMessage("No Adaptive Parts Environment license found", "Warning");
                return;
            }

            var gHDocument = OnPingDocument();
            var restricted = CheckForRestrictedComponent(gHDocument);
            if (restricted != null)
            {
                Rhino.UI.Dialogs.ShowMessage(restricted.Message, "Warning");
                return;
            }

            // Any error or warning on this component cancels the bake without a dialog. This
            // includes the nested-block and null-value warnings from the solve, and analysis
            // findings raised at those levels.
            if (this.RuntimeMessageLevel != GH_RuntimeMessageLevel.Error && this.RuntimeMessageLevel != GH_RuntimeMessageLevel.Warning)
            {
                var document = OnPingDocument();
                var authorComponent = GetAuthorComponentInDoc(document);
                // The author component is optional; when absent this step is skipped.
                authorComponent?.MakeDataPersistent();
                var element = GHElement.Create(document);
                element.TrustScriptComponents();

                element.BaseBlockPlane = BasePlane;
                // The element is tagged with the Rhino model's unit system at bake time.
                element.ElementUnitSystem = doc.ModelUnitSystem;

                // Checked after the element is built from the document; the bake stops before
                // anything is added to Rhino.
                if (element.InvalidOutputGeometries)
                {
                    Rhino.UI.Dialogs.ShowMessage("Definition contains invalid or null geometries", "Error");
                    return;
                }

                // BlockTransform positions the block on the base plane stored by the last solve.
                // The returned id locates the new instance for metadata.
                Guid guid = element.AddToDocument(doc, BlockTransform, new ObjectAttributes(), NameOfBlock);
                AddMetaDataToBlock(doc, guid);
            }
        }

        /// <summary>
        /// Same steps as the other overload, but the caller's attributes are applied to the baked
        /// block.
        /// </summary>
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            if (!HasLicense())
            {
                Rhino.UI.Dialogs.ShowMessage("No Adaptive Parts Environment license found", "Warning");
                return;
            }

            var gHDocument = OnPingDocument();
            var restricted = CheckForRestrictedComponent(gHDocument);
            if (restricted != null)
            {
                Rhino.UI.Dialogs.ShowMessage(restricted.Message, "Warning");
                return;
            }
            if (this.RuntimeMessageLevel != GH_RuntimeMessageLevel.Error && this.RuntimeMessageLevel != GH_RuntimeMessageLevel.Warning)
            {
                var document = OnPingDocument();
                var authorComponent = GetAuthorComponentInDoc(document);
                authorComponent?.MakeDataPersistent();

                var element = GHElement.Create(document);
                element.TrustScriptComponents();

                element.BaseBlockPlane = BasePlane;
                element.ElementUnitSystem = doc.ModelUnitSystem;

                if (element.InvalidOutputGeometries)
                {
                    Rhino.UI.Dialogs.ShowMessage("Definition contains invalid or null geometries", "Error");
                    return;
                }

                Guid guid = element.AddToDocument(doc, BlockTransform, att, NameOfBlock);
                AddMetaDataToBlock(doc, guid);
            }
        }
    }
}
