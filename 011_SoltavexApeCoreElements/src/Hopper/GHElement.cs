/*
 * Wraps a Grasshopper definition as a placeable element whose output geometry is baked into a
 * Rhino block. The nested GHFileProcessor builds every new element: it sorts the definition's
 * top-level objects by component GUID or interface, turns the params feeding input components into
 * GHInputBase wrappers, and builds authenticator, geometry and metadata outputs from the rest. The
 * element keeps two forms of the definition: a GH_Archive (CurrentArchive), which is what gets
 * serialized, and a live GH_Document that the wrappers bind to. Load first rebuilds the document
 * from the archive while refusing missing plugins, then binds components only when no untrusted
 * script components are present. GetGeometryForBlock expires and re-solves the document, collects
 * valid output geometry and records invalid geometry, which drives IsValid and the static
 * StateChanged event.
 */
using ApeCommon;
using ApeCommon.Adapters;
using ApeCommon.Elements;
using ApeCommon.MetaData;
using ApeCommon.Permission;
using GH_IO.Serialization;
using GH_IO.Types;
using Grasshopper;
using Instances = Grasshopper.Instances;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Soltavex.Ape.Core.Elements.Hopper.Authentication;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Events;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Params;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Special;
using Soltavex.Ape.Core.Elements.Hopper.Outputs;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.Permission;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Color = System.Drawing.Color;
using PointF = System.Drawing.PointF;

namespace Soltavex.Ape.Core.Elements.Hopper
{
    /// <summary>
    /// Element backed by a Grasshopper definition; it is serialized through the custom constructor
    /// and GetObjectData below, which store the definition as binary archive bytes.
    /// </summary>
    [Serializable]
    public class GHElement : ElementBase, IResetable
    {
        /// <summary>
        /// Matched against GH_ActiveObject.ComponentGuid when scanning for script components; each
        /// comparison parses the string again with Guid.Parse.
        /// </summary>
        internal const string cSharpComponentID = "a9a8ebd2-fff5-4c44-a8f5-739736d129ba";
        internal const string vbComponentID = "079bd9bd-54a0-41d4-98af-db999015f63d";
        internal const string pythonComponentID = "410755b1-224a-4c1e-a407-bf32fb45ea7e";

        /// <summary>
        /// Filled by CheckForScriptComponents from the cluster-exploded copy, one list per script
        /// kind; TrustScriptComponents and each new scan clear all three.
        /// </summary>
        private List<IGH_ActiveObject> _cSharpObjects = new List<IGH_ActiveObject>();
        private List<IGH_ActiveObject> _vbObjects = new List<IGH_ActiveObject>();
        private List<IGH_ActiveObject> _pythonObjects = new List<IGH_ActiveObject>();
        /// <summary>
        /// Filled by CheckForErrorsAndWarnings with objects that carry a runtime warning or error
        /// and are linked to an output component.
        /// </summary>
        private List<IGH_ActiveObject> _warningObjects = new List<IGH_ActiveObject>();
        private List<IGH_ActiveObject> _errorObjects = new List<IGH_ActiveObject>();
        /// <summary>
        /// May hold null entries: a null object, null geometry, or an empty output is recorded as
        /// null so the element still counts as invalid. IsValid is derived from this list.
        /// </summary>
        private List<GeometryBase> _invalidGeometries = new List<GeometryBase>();
        /// <summary>
        /// Rebuilt from the raw archive chunks by GetMissingPluginItems; each entry groups the
        /// component names that need one absent library.
        /// </summary>
        private List<GHMissingPluginItem> gHMissingPluginItems = new List<GHMissingPluginItem>();

        /// <summary>
        /// Component GUIDs that GHFileProcessor.CategorizeComponents uses to classify document
        /// objects; each access builds a new Guid value.
        /// </summary>
        public static Guid InputComponentID => new Guid("296C378F-92C8-47EA-A6B3-4E42B4F00EDD");
        public static Guid OutputComponentID => new Guid("9C1A77AA-1204-42CD-897E-1180706B92C1");
        public static Guid AuthorComponentID => new Guid("138F0C8C-BA1B-4AF3-9666-DAA5365064F4");
        public static Guid DropdownComponentID => new Guid("1EADA220-3A39-4BDA-AAC6-D0456FF543D6");
        public static Guid DropdownSwitchComponentID => new Guid("2DD9382A-D42F-4809-9055-546F75AB1BD8");

        /// <summary>
        /// Holds the OriginalArchive that ResetElement, UpdateSourceArchive and
        /// GetNewElementFromSource rebuild the element from.
        /// </summary>
        public GHSourceDefinition SourceDefinition { get; private set; }


        #region properties


        /// <summary>
        /// Serialized form of the current definition; LoadDocument extracts both documents from its
        /// "Definition" object, and GetObjectData re-creates it from the live Document when loaded.
        /// </summary>
        GH_IO.Serialization.GH_Archive CurrentArchive { get; set; }
        /// <summary>
        /// Live document that inputs, outputs and authenticators bind to through LoadComponent.
        /// </summary>
        internal GH_Document Document { get; private set; }
        /// <summary>
        /// Separate instance of the same definition that cluster explosion mutates, so the live
        /// Document keeps its clusters intact.
        /// </summary>
        GH_Document Document_Copy { get; set; }
        public string FilePath => SourceDefinition?.FilePath;


        /// <summary>
        /// Null after deserialization when no "Inputs" entry was stored, because only the default
        /// constructor creates it.
        /// </summary>
        private List<GHInputBase> inputs;
        /// <summary>
        /// AsReadOnly wraps the list that exists at the time of the call, so a view obtained before
        /// ResetElement or UpdateSourceArchive replaces the field keeps showing the old list.
        /// </summary>
        public IList<GHInputBase> Inputs => inputs.AsReadOnly();


        /// <summary>
        /// Stays null for elements built with the default constructor unless an initializer sets
        /// it; LoadComponents and IsAuthenticated check for null before iterating.
        /// </summary>
        private List<GHAuthenticatorInput> authenticators;
        public IList<GHAuthenticatorInput> Authenticators => authenticators.AsReadOnly();


        /// <summary>
        /// Geometry output; the factory methods always take the processor's first output.
        /// </summary>
        public GHOutputBase Output { get; private set; }


        /// <summary>
        /// Optional; null when deserialization failed or when nothing set it.
        /// </summary>
        public GHOutputBase MetaDataOutput { get; private set; }


        /// <summary>
        /// Becomes true only when LoadDocument finds no missing plugins, so Load keeps calling
        /// LoadDocument until the plugins are present.
        /// </summary>
        public bool GrasshopperLoaded { get; private set; }
        bool CheckedForScriptComponents { get; set; }
        /// <summary>
        /// Records whether any script component exists after clusters are exploded, whether or not
        /// the scripts are trusted.
        /// </summary>
        public bool HasScriptComponents { get; private set; }
        /// <summary>
        /// Set to true by GetMissingPluginItems and never cleared in this class, so it stays true
        /// once any listed library other than the excluded one has been seen.
        /// </summary>
        public bool HasThirdPartyComponents { get; private set; }

        public bool HasMissingPlugins => gHMissingPluginItems.Count > 0;
        public bool WarningsObjectsExist => _warningObjects.Count > 0;
        public bool ErrorObjectsExits => _errorObjects.Count > 0;
        public bool InvalidOutputGeometries => _invalidGeometries.Count > 0;
        internal bool MissingPlugins => gHMissingPluginItems.Count > 0;
        /// <summary>
        /// True while any script component found by the last scan is still unverified;
        /// TrustScriptComponents clears all three lists, which makes this false.
        /// </summary>
        public bool UnverifiedScriptComponentsExist => _cSharpObjects.Count +_vbObjects.Count + _pythonObjects.Count > 0;

        /// <summary>
        /// Validity comes only from recorded invalid output geometry; the setter ignores any
        /// assignment.
        /// </summary>
        public override bool IsValid { get => !InvalidOutputGeometries; protected set { } }

        public IList<GHMissingPluginItem> GHMissingPluginItems => gHMissingPluginItems;

        /// <summary>
        /// While true, CheckForScriptComponents reports no scripts, so LoadComponents is no longer
        /// blocked by them.
        /// </summary>
        internal bool TrustScriptObjects { get; set; }

        public int Serial { get; set; }


        #endregion

        /// <summary>
        /// Static, so a single subscription receives events from every instance, and the element
        /// that raised the event is passed as the sender. It is raised only when output validity
        /// flips inside GetGeometryForBlock.
        /// </summary>
        public static event EventHandler<GHElementStateChangedEvent> StateChanged;


        #region constructors

        /// <summary>
        /// Only inputs is created here; the Create methods fill the remaining state through object
        /// initializers.
        /// </summary>
        public GHElement()
        {
            inputs = new List<GHInputBase>();
        }


        /// <summary>
        /// Walks the stored entries instead of calling GetValue for fixed names, so entries that
        /// are absent are skipped rather than throwing. Fields without an entry keep their
        /// initializer values, and inputs and authenticators stay null.
        /// </summary>
        protected GHElement(SerializationInfo info, StreamingContext context) : base(info, context)
        {

            SerializationInfoEnumerator serializationInfoEnumerator = info.GetEnumerator();
            while (serializationInfoEnumerator.MoveNext())
            {
                SerializationEntry entry = serializationInfoEnumerator.Current;

                switch (entry.Name)
                {
                    case "SourceDefinition":
                        SourceDefinition = (GHSourceDefinition)info.GetValue("SourceDefinition", typeof(GHSourceDefinition));
                        break;
                    case "Inputs":
                        inputs = (List<GHInputBase>)info.GetValue("Inputs", typeof(List<GHInputBase>));
                        break;
                    case "Output":
                        Output = (GHOutputBase)info.GetValue("Output", typeof(GHOutputBase));
                        break;
                    case "Authenticators":
                        authenticators = (List<GHAuthenticatorInput>)info.GetValue("Authenticators", typeof(List<GHAuthenticatorInput>));
                        // A stored null authenticator list becomes an empty list, so code that
                        // iterates it later does not need to handle null.
                        if (authenticators == null) { authenticators = new List<GHAuthenticatorInput>(); }
                        break;
                    case "MetaDataOutput":
                        // A metadata output that fails to deserialize is dropped instead of
                        // failing the whole element, and the element then loads without metadata.
                        try
                        {
                            MetaDataOutput = (GHOutputBase)info.GetValue("MetaDataOutput", typeof(GHOutputBase));
                        }
                        catch (Exception)
                        {
                            MetaDataOutput = null;
                        }
                        break;
                    case "CurrentArchive":
                        // The archive is stored as the byte array produced by Serialize_Binary in
                        // GetObjectData and is rebuilt here with Deserialize_Binary.
                        byte[] byteArchive = (byte[])info.GetValue("CurrentArchive", typeof(byte[]));
                        CurrentArchive = new GH_Archive();
                        CurrentArchive.Deserialize_Binary(byteArchive);
                        break;
                    case "_invalidGeometries":
                        _invalidGeometries = (List<GeometryBase>)info.GetValue("_invalidGeometries", typeof(List<GeometryBase>));
                        break;
                }
            }
        }
        #endregion constructors




        #region Loading document

        /// <summary>
        /// The missing-plugin scan reads the archive chunks before any extraction. When plugins are
        /// missing, Document stays a new empty document and GrasshopperLoaded stays false, so no
        /// components are bound.
        /// </summary>
        public void LoadDocument()
        {
            GetMissingPluginItems();
            Document = new GH_Document();
            if (!HasMissingPlugins)
            {
                // Load the document
                CurrentArchive.ExtractObject(Document, "Definition");


                // Load Document Copy
                Document_Copy = new GH_Document();
                // A second extraction gives the scan its own instance, so exploding clusters
                // during the scan never touches the live Document.
                CurrentArchive.ExtractObject(Document_Copy, "Definition");

                // Presence is recorded here regardless of trust; the trust-aware scan runs inside
                // LoadComponents.
                HasScriptComponents = ContainsScriptComponents();


                // This call can return without binding anything when untrusted scripts exist,
                // which leaves GrasshopperLoaded true but Loaded false; Load then retries only the
                // binding step.
                LoadComponents();

                GrasshopperLoaded = true;
            }
        }

        /// <summary>
        /// Merges the Grasshopper metadata output into the shared table, binding and loading the
        /// metadata component lazily if it is not loaded yet. Elements without a GHMetaDataOutput
        /// leave the table unchanged.
        /// </summary>
        public override void SyncMetaData(ApeMetaDataTable metaDataTable)
        {
            if (MetaDataOutput is GHMetaDataOutput output)
            {
                if (output.LoadState != GHComponentLoadState.Loaded)
                {
                    if (output.GrasshopperComponent == null)
                    {
                        // Binds the metadata param from the live Document on first use; if binding
                        // still yields no component, the method logs an error and leaves the table
                        // as it was.
                        output.LoadComponent(Document);
                        if (output.GrasshopperComponent == null)
                        {
                            Log.Error($"Failed to load gh component for element \"{this}\"");
                            return;
                        }
                    }
                    output.LoadValues();
                }
                // Checked again because LoadValues may not reach the Loaded state, and in that
                // case the table is not touched.
                if (output.LoadState == GHComponentLoadState.Loaded)
                {
                    HashSet<string> ghMetaDataKeys = new HashSet<string>();
                    foreach (IApeMetaData item in output.ReadValues().Where(o => o != null))
                    {
                        ghMetaDataKeys.Add(item.Key);
                        // Example: the table holds A (user edited), B and C, neither of them
                        // editable; Grasshopper yields A flagged editable and B. A keeps the
                        // user's value, B is replaced with the new value, and C is removed in the
                        // loop below.
                        if (!metaDataTable.ContainsKey(item.Key))
                        {
                            metaDataTable.Add(item);
                        }
                        else if (!item.IsEditable)     // Only update NON Editable meta data values
                        {
                            metaDataTable.Remove(item.Key);
                            metaDataTable.Add(item);
                        }
                    }
                    // Now remove all keys that the Grasshopper MetadataOutput no longer has
                    // So keys not in ghMetaDataKeys and are not editable
                    foreach (string key in metaDataTable.Where(p => !p.Value.IsEditable)
                                                        .Where(p => !ghMetaDataKeys.Contains(p.Key))
                                                        .Select(p => p.Key)
                                                        .ToList())
                    {
                        // The keys were copied into a list by ToList before this loop, so removing
                        // them does not change the table while it is being enumerated.
                        metaDataTable.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Fills two parallel lists, geometry and the attributes at the same index, in the
        /// element's unit system. Invalid items go into _invalidGeometries instead of the output,
        /// and a marker is added when nothing valid remains.
        /// </summary>
        public override void GetGeometryForBlock(RhinoDoc doc, out List<GeometryBase> geometryBases, out List<ObjectAttributes> attributes)
        {
            geometryBases = new List<GeometryBase>();
            attributes = new List<ObjectAttributes>();

            using (new UnitContext(doc, ElementUnitSystem))
            {
                // Forces invariant culture while the definition solves, so that number parsing and
                // formatting inside Grasshopper do not depend on the user's locale.
                Instances.EnforceInvariantCulture();
                // Expiring the solution is marshalled to Rhino's UI thread.
                RhinoApp.InvokeOnUiThread(new Action(() => { Document.ExpireSolution(); }));
                // Every input wrapper must already be bound to a component, because CollectData is
                // called on each one directly.
                inputs.ForEach(x => x.GrasshopperComponent.CollectData());

                // Validity is captured before the list is cleared so the change check at the end
                // can compare the old and new state.
                bool wasInvalid = InvalidOutputGeometries;
                _invalidGeometries.Clear();
                if (Output is GHGeometryOutput gHGeometryOutput)
                {
                    gHGeometryOutput.LoadValues();
                    // ParamValue is a list of branches; each branch is a list of geometry objects,
                    // and both levels are walked.
                    foreach (List<ApeGeometryObject> apeGeometryObjects in gHGeometryOutput.ParamValue)
                    {
                        foreach (ApeGeometryObject apeGeometryObject in apeGeometryObjects)
                        {
                            // A null wrapper is recorded as a null entry through the
                            // null-conditional access, so it still counts as invalid.
                            if (apeGeometryObject == null || apeGeometryObject.Geometry == null || !apeGeometryObject.Geometry.IsValid)
                            {
                                _invalidGeometries.Add(apeGeometryObject?.Geometry);
                            }
                            else
                            {
                                geometryBases.Add(apeGeometryObject.Geometry);
                                attributes.Add(apeGeometryObject.Attributes);
                            }
                        }
                    }
                }

                // Makes the element very obvious if invalid.
                if (geometryBases.Count == 0 || _invalidGeometries.Count > 0)
                {
                    geometryBases.Add(new TextDot("!", BaseBlockPlane.Origin));
                    attributes.Add(new ObjectAttributes() { LayerIndex = doc.Layers.CurrentLayerIndex, ColorSource = ObjectColorSource.ColorFromObject, ObjectColor = Color.Red });
                    // Example: an output with zero items adds nothing invalid, so a null entry is
                    // added here, which makes InvalidOutputGeometries true and IsValid false.
                    if (_invalidGeometries.Count == 0) _invalidGeometries.Add(null);
                }

                // The event fires only on a change between valid and invalid, not on every
                // recompute.
                if (wasInvalid != InvalidOutputGeometries)
                {
                    var args = new GHElementStateChangedEvent();
                    OnStateChanged(args);
                }
            }

            // Metadata values are reloaded after the unit context has closed, so SyncMetaData can
            // read the latest solution.
            if (MetaDataOutput is GHMetaDataOutput gHMetaDataOutput)
            {
                gHMetaDataOutput.LoadValues();
            }
        }



        /// <summary>
        /// Always empty; geometry for this element is produced only by GetGeometryForBlock.
        /// </summary>
        public override List<GeometryBase> GetCurrentGeometry()
        {
            return new List<GeometryBase>();
        }

        public override List<GeometryBase> GetRawGeometry()
        {
            return GetCurrentGeometry();
        }


        /// <summary>
        /// Permissions are computed by GHElementEditPermissions from this element.
        /// </summary>
        public override IEditPermissions GetEditPermissions()
        {
            return new GHElementEditPermissions(this);
        }

        /// <summary>
        /// When the id does not resolve to an InstanceObject, the as-cast passes null to the
        /// adapter.
        /// </summary>
        public override IUIAdapter CreateAdapter(RhinoDoc doc, Guid blockID)
        {
            InstanceObject instanceObject = doc.Objects.Find(blockID) as InstanceObject;
            return new GHElementAdapter(this, instanceObject);
        }

        /// <summary>
        /// Uses a narrower rule than GetGeometryForBlock: an item is recorded only when its
        /// geometry is missing or invalid and it is an ApeGeometryElementObject whose ElementObject
        /// is null. Unlike GetGeometryForBlock, it adds no null placeholder for an empty output.
        /// </summary>
        private void CheckIfGeometryIsValid()
        {
            if (Output is GHGeometryOutput gHGeometryOutput)
            {
                _invalidGeometries.Clear();
                gHGeometryOutput.LoadValues();
                foreach (List<ApeGeometryObject> apeGeometryObjects in gHGeometryOutput.ParamValue)
                {
                    foreach (ApeGeometryObject apeGeometryObject in apeGeometryObjects)
                    {
                        if (apeGeometryObject.Geometry == null || !apeGeometryObject.Geometry.IsValid)
                        {
                            if (apeGeometryObject is ApeGeometryElementObject elementObject && elementObject.ElementObject == null)
                            {
                                _invalidGeometries.Add(apeGeometryObject.Geometry);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Example: a FilePath of "Roof.gh" gives "Roof"; a definition with no file path gives
        /// "GHElement".
        /// </summary>
        public override string GetBlockNameRoot()
        {
            string name = "GHElement";
            if (FilePath != null)
            {
                name = Path.GetFileNameWithoutExtension(FilePath);
            }
            return name;
        }


        #endregion


        #region Loaded components

        /// <summary>
        /// Binds the inputs, authenticators, output and optional metadata output to objects in the
        /// live Document. Because of short-circuiting, the script scan runs only when the element
        /// is not loaded and has no missing plugins, and a scan that finds untrusted scripts
        /// returns early with Loaded still false.
        /// </summary>
        public void LoadComponents()
        {
            if (Loaded || HasMissingPlugins || CheckForScriptComponents())
            {
                return;
            }

            foreach (GHInputBase item in Inputs)
            {
                item.LoadComponent(Document);
            }

            if (authenticators != null)
            {
                foreach (GHAuthenticatorInput item in authenticators)
                {
                    item.LoadComponent(Document);
                }
            }

            // Output must be non-null here; it is dereferenced without a check.
            Output.LoadComponent(Document);

            MetaDataOutput?.LoadComponent(Document);

            Loaded = true;
        }

        /// <summary>
        /// Two stages: the first call builds the document, which also tries to bind; later calls
        /// retry only the binding, for example after TrustScriptComponents.
        /// </summary>
        public override void Load()
        {
            if (!GrasshopperLoaded)
            {
                LoadDocument();
            }
            else if (!Loaded)
            {
                LoadComponents();
            }
        }

        /// <summary>
        /// Normally there is no need to load all the components. This should only be called if you need to access the grasshopper objects
        /// Forcebly load is only called if the normal load components does nothing
        /// </summary>
        /// <param name="forceLoad"></param>
        public void LoadComponents(bool forceLoad)
        {
            if (Document == null && forceLoad)
            {
                LoadDocument();
                if (Document == null)
                {
                    Log.Error($"Failed to load document for element {this}");
                    return;
                }
            }

            LoadComponents();

            if (!Loaded && forceLoad)
            {
                foreach (GHInputBase item in Inputs)
                {
                    item.LoadComponent(Document);
                }

                Output.LoadComponent(Document);
                MetaDataOutput?.LoadComponent(Document);

                Loaded = true;
            }
        }

        /// <summary>
        /// Returns Guid.Empty when no document has been built.
        /// </summary>
        public Guid GetDocumentID()
        {
            if (Document != null)
            {
                return Document.DocumentID;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Counts only top-level document objects; the contents of a cluster are not counted, but
        /// the cluster itself is.
        /// </summary>
        public int GetTopLevelObjectCountInDocument()
        {
            if (Document != null)
            {
                return Document.Objects.Count;
            }
            return 0;
        }

        /// <summary>
        /// Counts only top-level clusters; clusters nested inside other clusters are not counted.
        /// </summary>
        public int GetClusterCount()
        {
            if (Document != null)
            {
                return Document.Objects.Where(x => x is GH_Cluster).ToList().Count;
            }
            return 0;
        }


        #endregion



        #region Script components

        /// <summary>
        /// Explodes clusters in the copy first so that script components nested inside clusters are
        /// found, then returns on the first match. Document_Copy is left exploded.
        /// </summary>
        bool ContainsScriptComponents()
        {
            if (Document_Copy != null)
            {
                ExplodeClusterInCopy();

                foreach (IGH_DocumentObject obj in Document_Copy.Objects)
                {

                    if (obj is GH_ActiveObject activeObject)
                    {
                        if (activeObject.ComponentGuid == Guid.Parse(cSharpComponentID)) return true;
                        if (activeObject.ComponentGuid == Guid.Parse(pythonComponentID)) return true;
                        if (activeObject.ComponentGuid == Guid.Parse(vbComponentID)) return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Returns false without a document, which lets LoadComponents go ahead. The copy is
        /// extracted fresh from CurrentArchive on each call, so repeated scans always start from
        /// the unexploded definition.
        /// </summary>
        bool CheckForScriptComponents()
        {
            if (Document == null)
            {
                return false;
            }

            Document_Copy = new GH_Document();
            CurrentArchive.ExtractObject(Document_Copy, "Definition");

            // The lists are cleared before the trust check, so a trusted element always reports no
            // unverified scripts.
            _cSharpObjects.Clear();
            _vbObjects.Clear();
            _pythonObjects.Clear();

            if (TrustScriptObjects) { return false; }

            ExplodeClusterInCopy();

            foreach (IGH_DocumentObject obj in Document_Copy.Objects)
            {

                if (obj is GH_ActiveObject activeObject)
                {
                    if (activeObject.ComponentGuid == Guid.Parse(cSharpComponentID))
                    {
                        _cSharpObjects.Add(activeObject);
                    }
                    else if (activeObject.ComponentGuid == Guid.Parse(pythonComponentID))
                    {
                        _pythonObjects.Add(activeObject);
                    }
                    else if (activeObject.ComponentGuid == Guid.Parse(vbComponentID))
                    {
                        _vbObjects.Add(activeObject);
                    }
                }

            }

            CheckedForScriptComponents = true;

            // A true result blocks LoadComponents.
            return _cSharpObjects.Count + _vbObjects.Count + _pythonObjects.Count > 0;
        }

        /// <summary>
        /// Every authenticator must pass and the check stops at the first failure; authenticators
        /// not yet bound are bound on demand. An element with no authenticators counts as
        /// authenticated, but one without a document does not.
        /// </summary>
        public bool IsAuthenticated()
        {
            if (Document == null)
            {
                return false;
            }

            if (authenticators != null)
            {
                foreach (GHAuthenticatorInput authenticator in authenticators)
                {
                    if (authenticator.LoadState == GHComponentLoadState.NotLoaded)
                    {
                        authenticator.LoadComponent(Document);
                    }

                    authenticator.CheckAuthentication();

                    if (!authenticator.Authenticated)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The loop repeats because exploding a cluster can bring nested clusters up to the top
        /// level; it ends when a pass finds no clusters. A missing copy is first duplicated from
        /// the live Document.
        /// </summary>
        void ExplodeClusterInCopy()
        {

            if (Document_Copy == null && Document != null)
            {
                Document_Copy = GH_Document.DuplicateDocument(Document);
            }

            while (HasClusters(Document_Copy, out List<GH_Cluster> clusters))
            {
                foreach (GH_Cluster cluster in clusters)
                {
                    cluster.ExplodeCluster();
                }
            }

        }

        /// <summary>
        /// Only the top-level objects of the given document are examined.
        /// </summary>
        bool HasClusters(GH_Document doc, out List<GH_Cluster> clusters)
        {
            clusters = doc.Objects
                .Where(x => x is GH_Cluster)
                .Select(x => x as GH_Cluster).ToList();
            return clusters.Count > 0;
        }


        #endregion



        #region Error Checking

        /// <summary>
        /// Only top-level objects whose runtime message level is Warning or Error, and which
        /// GHFileAnalysis links to an output component, are collected. Both lists are rebuilt on
        /// each call.
        /// </summary>
        bool CheckForErrorsAndWarnings()
        {
            _errorObjects.Clear();
            _warningObjects.Clear();
            foreach (IGH_DocumentObject obj in Document.Objects)
            {
                if (obj is IGH_ActiveObject activeObject)
                {
                    if (activeObject.RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning)
                    {
                        if (GHFileAnalysis.LinkedToOutputComponent(activeObject, Document))
                            _warningObjects.Add(activeObject);
                    }
                    else if (activeObject.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error)
                    {
                        if (GHFileAnalysis.LinkedToOutputComponent(activeObject, Document))
                            _errorObjects.Add(activeObject);
                    }
                }
            }
            return _errorObjects.Count + _warningObjects.Count > 0;
        }

        private void OnStateChanged(GHElementStateChangedEvent e)
        {
            StateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gathers the object itself when it is a param, or the output params of a component.
        /// Volatile data is read when present, otherwise persistent data is read by reflection for
        /// persistent-param types. Returns true when any item's IsValid is false.
        /// </summary>
        bool HasInvalidObjects(IGH_ActiveObject gH_ActiveObject)
        {
            List<IGH_Param> gH_Params = new List<IGH_Param>();
            if (gH_ActiveObject is IGH_Param param) gH_Params.Add(param);
            if (gH_ActiveObject is GH_Component component) gH_Params.AddRange(component.Params.Output);

            List<IGH_Goo> goos = new List<IGH_Goo>();
            foreach (IGH_Param gH_Param in gH_Params)
            {
                IGH_Structure goo = null;
                if (gH_Param.VolatileDataCount > 0)
                {
                    goo = gH_Param.VolatileData;
                }
                else if (typeof(GH_PersistentParam<>).IsSubclassOfRawGeneric(gH_Param.GetType()))
                {
                    goo = (IGH_Structure)gH_Param.InvokeGetter("PersistentData");
                }

                if (goo != null)
                {
                    foreach (IGH_Goo gooItem in goo.AllData(false))
                    {
                        if (!gooItem.IsValid) goos.Add(gooItem);
                    }
                }
            }

            return goos.Count > 0;
        }




        /// <summary>
        /// Reads the raw archive without extracting objects. The first pass maps each library id
        /// listed under "GHALibraries" to its name, assembly and version, using placeholder text
        /// when a value is missing. The second pass reports every object chunk whose "Lib" id the
        /// component server cannot find and which is listed in that map. Example: two components
        /// from one absent library produce one item with two component names.
        /// </summary>
        bool GetMissingPluginItems()
        {
            gHMissingPluginItems.Clear();

            GH_IReader fileDefinition = CurrentArchive.GetRootNode.FindChunk("Definition");
            GH_IReader objectChunk = fileDefinition.FindChunk("DefinitionObjects");

            Dictionary<Guid, Tuple<string, string, string>> assemblyIDs = new Dictionary<Guid, Tuple<string, string, string>>();
            if (fileDefinition.FindChunk("GHALibraries") is GH_Chunk librariesChunk)
            {
                foreach (GH_IChunk item in librariesChunk.Chunks)
                {
                    if (item is GH_Chunk chunk)
                    {
                        GH_Item nameItem = chunk.FindItem("Name");
                        GH_Item assemblyNameItem = chunk.FindItem("AssemblyFullName");
                        GH_Item idItem = chunk.FindItem("Id");
                        GH_Item versionItem = chunk.FindItem("Version");

                        if (idItem != null)
                        {
                            var id = idItem.InternalData;
                            if (id is Guid)
                            {
                                Guid key = (Guid)id;
                                string name = "Unknown";
                                string assemblyName = "Unknown Asssembly";
                                string version = "UnknownVersion";
                                if (nameItem != null) { if (nameItem.InternalData is string ss && !string.IsNullOrWhiteSpace(ss)) { name = ss; } }
                                if (assemblyNameItem != null) { if (assemblyNameItem.InternalData is string ss && !string.IsNullOrWhiteSpace(ss)) { assemblyName = ss; } }
                                if (versionItem != null) { if (versionItem.InternalData is string ss && !string.IsNullOrWhiteSpace(ss)) { version = ss; } }

                                // When a library id is listed more than once, the first entry
                                // wins.
                                if (!assemblyIDs.ContainsKey(key)) assemblyIDs.Add(key, Tuple.Create(name, assemblyName, version));

                                // Exclude the first id (5. which is the macro manager) 
                                if (key != new Guid("05242832-738a-4fe8-94cb-1b2c0562b96c"))
                                {
                                    this.HasThirdPartyComponents = true;
                                }
                            }
                        }
                        else
                        {
                            // A library entry without an Id is treated as third-party.
                            this.HasThirdPartyComponents = true;
                        }

                    }
                }
            }


            GH_ComponentServer componentServer = Instances.ComponentServer;
            // Without a component server the scan ends with an empty list, so the element does not
            // report missing plugins.
            if (componentServer == null) return false;

            if (objectChunk != null)
            {
                foreach (GH_IChunk item in ((GH_IChunk)objectChunk).Chunks)
                {
                    // This is the component chunk
                    if (item is GH_Chunk chunk)
                    {
                        GH_Item libGUIDItem = chunk.FindItem("Lib");
                        GH_Item nameItem = chunk.FindItem("Name");
                        if (libGUIDItem != null)
                        {
                            var id = libGUIDItem.InternalData;
                            if (id is Guid)
                            {
                                Guid libID = (Guid)id;
                                // FindAssembly returning null means the library is not loaded in
                                // this session.
                                if (componentServer.FindAssembly(libID) == null)
                                {
                                    // Objects whose library is not listed under "GHALibraries" are
                                    // not reported.
                                    if (assemblyIDs.ContainsKey(libID))
                                    {
                                        Tuple<string, string, string> assemblyInfo = assemblyIDs[libID];
                                        if (assemblyInfo != null)
                                        {
                                            if (nameItem.InternalData is string componentName)
                                            {
                                                // Add or initialize the assembly
                                                GHMissingPluginItem missingPluginItem = gHMissingPluginItems.Where(x => x.PluginId == libID).FirstOrDefault();
                                                if (missingPluginItem == null)
                                                {
                                                    missingPluginItem = new GHMissingPluginItem(libID, assemblyInfo.Item1, assemblyInfo.Item2, assemblyInfo.Item3);
                                                    this.gHMissingPluginItems.Add(missingPluginItem);
                                                }

                                                // Add the component name to the assembly
                                                missingPluginItem.ComponentNames.Add(componentName);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }


            return gHMissingPluginItems.Count > 0;
        }

        /// <summary>
        /// Be very careful with this.
        /// </summary>
        public void TrustScriptComponents()
        {
            TrustScriptObjects = true;
            _cSharpObjects.Clear();
            _vbObjects.Clear();
            _pythonObjects.Clear();
        }

        /// <summary>
        /// The result is ordered C#, Python, then VB; Union drops any object that appears in more
        /// than one list.
        /// </summary>
        internal List<IGH_ActiveObject> GetScriptObjects()
        {
            return _cSharpObjects.Union(_pythonObjects).Union(_vbObjects).ToList();
        }
        #endregion



        /// <summary>
        /// Only inputs that implement IGeometryInput and are flagged GlobalParameter receive the
        /// transform.
        /// </summary>
        public override void TransformGlobalInputs(Transform transform)
        {
            foreach (GHInputBase item in inputs)
            {
                if (item is IGeometryInput geoInput && item.GlobalParameter)
                {
                    geoInput.ApplyTransform(transform);
                }
            }
        }


        /// <summary>
        /// Rebuilds the live document and its wrappers from the original archive, which discards
        /// the current input values. CurrentArchive, the authenticators and the Loaded flag are
        /// left as they were.
        /// </summary>
        public void ResetElement()
        {
            // Dispose of the existing data
            Document.Dispose();

            // Only resets the document
            GHFileProcessor ghFileProcessor = new GHFileProcessor(this.SourceDefinition.OriginalArchive);
            Document = ghFileProcessor.gH_Document;
            inputs = ghFileProcessor.Inputs;
            // Indexing requires at least one output in the rebuilt definition; an empty list
            // throws.
            Output = ghFileProcessor.Outputs[0];
            if (ghFileProcessor.MetaData != null)
            {
                MetaDataOutput = ghFileProcessor.MetaData[0];
            }
            // Only the narrower validity rule of CheckIfGeometryIsValid is applied; the state
            // event is not raised from here.
            CheckIfGeometryIsValid();

        }

        /// <summary>
        /// The copy gets its own invalid-geometry list and rebuilds its document from its archive.
        /// Each recorded geometry is duplicated so the two elements do not share GeometryBase
        /// instances, and null markers are kept.
        /// </summary>
        public override ElementBase Copy()
        {
            GHElement copy = base.Copy() as GHElement;
            copy._invalidGeometries = new List<GeometryBase>();
            copy.LoadDocument();

            foreach (GeometryBase gBase in _invalidGeometries)
            {
                if (gBase != null)
                {
                    copy._invalidGeometries.Add(gBase.Duplicate());
                }
                else
                {
                    copy._invalidGeometries.Add(null);
                }
            }

            copy.CheckedForScriptComponents = CheckedForScriptComponents;

            // LoadDocument on the copy ran while the copy was still untrusted, so its binding may
            // have been blocked; trusting it and calling LoadComponents again binds the
            // components.
            if (TrustScriptObjects)
            {
                copy.TrustScriptComponents();
                copy.LoadComponents();
            }

            return copy;
        }

        /// <summary>
        /// Refreshes the source archive and rebuilds the document and wrappers from it. The access
        /// mode and value of each current input carry over to the new wrapper with the same
        /// ComponentInstanceID, and new inputs without a match keep the definition's defaults.
        /// CurrentArchive is then re-archived from the new document. Authenticators are not
        /// rebuilt.
        /// </summary>
        public void UpdateSourceArchive()
        {
            this.SourceDefinition.UpdateArchive();

            GHFileProcessor ghFileProcessor = new GHFileProcessor(this.SourceDefinition.OriginalArchive);
            foreach (GHInputBase item in this.Inputs)
            {
                GHInputBase source = ghFileProcessor.Inputs.Where(x => x.ComponentInstanceID == item.ComponentInstanceID).FirstOrDefault();
                if (source != null)
                {
                    source.ParamAccess = item.ParamAccess;
                    source.Value = item.Value;
                }
            }

            Document = ghFileProcessor.gH_Document;
            inputs = ghFileProcessor.Inputs;
            Output = ghFileProcessor.Outputs[0];
            if (ghFileProcessor.MetaData != null)
            {
                MetaDataOutput = ghFileProcessor.MetaData[0];
            }

            CurrentArchive = new GH_Archive();
            CurrentArchive.AppendObject(Document, "Definition");
        }

        public void ChangeSourcePath(string path)
        {
            SourceDefinition.ChangePath(path);
        }

        /// <summary>
        /// When loaded, the live Document is archived again so that current input values are saved;
        /// otherwise the archive bytes that were loaded are written back unchanged.
        /// </summary>
        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            if (Loaded)
            {
                CurrentArchive = new GH_Archive();
                CurrentArchive.AppendObject(Document, "Definition");
            }
            info.AddValue("SourceDefinition", SourceDefinition);
            info.AddValue("CurrentArchive", CurrentArchive.Serialize_Binary());
            info.AddValue("Inputs", inputs);
            info.AddValue("Output", Output);
            info.AddValue("_invalidGeometries", _invalidGeometries);
            // The metadata entry is written only when present, which matches the constructor
            // tolerating an absent entry.
            if (MetaDataOutput != null) { info.AddValue("MetaDataOutput", MetaDataOutput); }
            info.AddValue("Authenticators", authenticators);

        }

        /// <summary>
        /// Returns true as soon as one input is flagged GlobalParameter.
        /// </summary>
        public override bool HasGlobalInputs()
        {
            foreach (GHInputBase item in inputs)
            {
                if (item.GlobalParameter) { return true; }
            }

            return false;
        }




        public override IApeGeometricGoo GetApeGeometryGoo(Plane orientation, bool runRestricted)
        {
            return new GHElementGoo(this, orientation, runRestricted);
        }


        public void SolveDefinition()
        {
        }


        /// <summary>
        /// Access becomes All only when the plugin permits it, and the change event fires only on
        /// an actual change. The result reports the final mode, so an element that is already All
        /// returns true even when permission is refused.
        /// </summary>
        public override bool MakeAccessFree(ISoltavexPlugin soltavexPlugin)
        {
            if (soltavexPlugin.CanPermitFreeAccessElementBase())
            {
                AccessMode old = this.AccessMode;
                accessMode = AccessMode.All;
                if (old != accessMode)
                {
                    OnAccessModeChanged(new AccessModeChangedEvent(this));
                }
            }
            return accessMode == AccessMode.All;
        }

        /// <summary>
        /// Dates earlier than the local current time are rejected; otherwise the expiry is stored
        /// and the change event is raised.
        /// </summary>
        public override bool SetExpiryDate(ISoltavexPlugin soltavexPlugin, DateTime dateTime)
        {
            if (soltavexPlugin.CanPermitFreeAccessElementBase())
            {
                if (dateTime < DateTime.Now)
                {
                    return false;
                }

                FreeAccessExpiry = dateTime;
                OnFreeExpiryDataChanged(new ExpiryDateChangedEvent(this));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Writes the live Document, including the current input values, and not the source
        /// archive.
        /// </summary>
        public void WriteGrasshopperDocumentToFile(string path)
        {
            GH_Archive archive = new GH_Archive();
            archive.AppendObject(Document, "Definition");
            archive.WriteToFile(path, true, false);
        }


        /// <summary>
        /// The new element shares the same SourceDefinition object with this one and uses its
        /// OriginalArchive object as its CurrentArchive, so both elements refer to one archive
        /// instance. Indexing MetaData needs at least one metadata output, or it throws.
        /// </summary>
        public GHElement GetNewElementFromSource()
        {
            GHFileProcessor copyProcessor = new GHFileProcessor(this.SourceDefinition.OriginalArchive);
            GHElement element = new GHElement()
            {
                SourceDefinition = this.SourceDefinition,
                CurrentArchive = this.SourceDefinition.OriginalArchive,
                Document = copyProcessor.gH_Document,
                inputs = copyProcessor.Inputs,
                authenticators = copyProcessor.Authenticators,
                Output = copyProcessor.Outputs[0],
                MetaDataOutput = copyProcessor?.MetaData[0],
            };

            return element;
        }


        #region Static methods

        /// <summary>
        /// Maps a document object to the wrapper for its type. It returns null for unsupported
        /// types, for params owned by a drop-down component and for value lists in checklist mode.
        /// Sliders are tested before the drop-down ownership check, so a slider is always wrapped.
        /// </summary>
        public static GHInputBase GetInputBase(IGH_DocumentObject gH_DocumentObject)
        {
            GHInputBase paramInput = null;

            if (gH_DocumentObject is GH_NumberSlider slider)
            {
                paramInput = new GHSliderInput(slider);
            }
            else if (gH_DocumentObject.Attributes?.Parent?.DocObject is IDropDownComponent)
            {
                return null;
            }
            else if (gH_DocumentObject is Param_FilePath filePath)
            {
                paramInput = new GHFilePathParamInput(filePath);
            }
            else if (gH_DocumentObject is GH_BooleanToggle toggle)
            {
                paramInput = new GHBooleanToggleInput(toggle);
            }
            else if (gH_DocumentObject is GH_Panel panel)
            {
                paramInput = new GHPanelInput(panel);
            }
            else if (gH_DocumentObject is GH_ColourPickerObject colourPicker)
            {
                paramInput = new GHColorPickerInput(colourPicker);
            }
            else if (gH_DocumentObject is GH_ColourSwatch colourSwatch)
            {
                paramInput = new GHColorSwatchInput(colourSwatch);
            }
            else if (gH_DocumentObject is GH_ValueList gH_ValueList)
            {
                if (gH_ValueList.ListMode == GH_ValueListMode.CheckList)
                {
                    return null;
                }
                return new GHValueListInput(gH_ValueList);
            }
            else if (gH_DocumentObject is Param_Point paramPoint)
            {
                paramInput = new GHPointParamInput(paramPoint);
            }
            else if (gH_DocumentObject is Param_Circle paramCircle)
            {
                paramInput = new GHCircleParamInput(paramCircle);
            }
            else if (gH_DocumentObject is Param_Arc paramArc)
            {
                paramInput = new GHArcParamInput(paramArc);
            }
            else if (gH_DocumentObject is Param_Curve paramCurve)
            {
                paramInput = new GHCurveParamInput(paramCurve);
            }
            else if (gH_DocumentObject is Param_Brep paramBrep)
            {
                paramInput = new GHBrepParamInput(paramBrep);
            }
            else if (gH_DocumentObject is Param_Box paramBox)
            {
                paramInput = new GHBoxParamInput(paramBox);
            }
            else if (gH_DocumentObject is Param_Colour paramColour)
            {
                paramInput = new GHColorParamInput(paramColour);
            }
            else if (gH_DocumentObject is Param_Mesh paramMesh)
            {
                paramInput = new GHMeshParamInput(paramMesh);
            }
            else if (gH_DocumentObject is Param_Line paramLine)
            {
                paramInput = new GHLineParamInput(paramLine);
            }
            else if (gH_DocumentObject is Param_Rectangle paramRectangle)
            {
                paramInput = new GHRectangleParamInput(paramRectangle);
            }
            else if (gH_DocumentObject is Param_Surface paramSurface)
            {
                paramInput = new GHSurfaceParamInput(paramSurface);
            }
            else if (gH_DocumentObject is Param_String paramString)
            {
                paramInput = new GHStringParamInput(paramString);
            }
            else if (gH_DocumentObject is Param_Transform paramTransform)
            {
                paramInput = new GHTransformParamInput(paramTransform);
            }
            else if (gH_DocumentObject is Param_Vector paramVector)
            {
                paramInput = new GHVectorParamInput(paramVector);
            }
            else if (gH_DocumentObject is Param_Plane paramPlane)
            {
                paramInput = new GHPlaneParamInput(paramPlane);
            }

            return paramInput;
        }

        #region CREATE METHODS
        /// <summary>
        /// Throws FileNotFoundException when the file is missing. MetaData[0] needs an output that
        /// is a component, because only component outputs produce metadata; otherwise indexing
        /// throws.
        /// </summary>
        public static GHElement Create(string filePath)
        {
            GHFileProcessor ghFileProcessor = new GHFileProcessor(filePath);
            GHSourceDefinition source = ghFileProcessor.gHSourceDefinition;
            GHElement element = new GHElement()
            {
                SourceDefinition = source,
                CurrentArchive = source.OriginalArchive,
                Document = ghFileProcessor.gH_Document,
                inputs = ghFileProcessor.Inputs,
                authenticators = ghFileProcessor.Authenticators,
                Output = ghFileProcessor.Outputs[0]
            };

            element.MetaDataOutput = ghFileProcessor?.MetaData[0];

            element.CheckIfGeometryIsValid();


            return element;
        }

        /// <summary>
        /// Works on a duplicate because the processor changes the document it is given, adding
        /// surrogate params and removing the originals. The archive is appended after processing,
        /// so it stores the changed definition.
        /// </summary>
        public static GHElement Create(GH_Document gH_Document)
        {
            GH_Document duplicateDoc = GH_Document.DuplicateDocument(gH_Document);
            GHFileProcessor ghFileProcessor = new GHFileProcessor(duplicateDoc);
            GHSourceDefinition source = ghFileProcessor.gHSourceDefinition;
            GH_Archive archive = new GH_Archive();
            archive.AppendObject(duplicateDoc, "Definition");
            GHElement element = new GHElement()
            {
                SourceDefinition = source,
                CurrentArchive = archive,
                Document = ghFileProcessor.gH_Document,
                inputs = ghFileProcessor.Inputs,
                authenticators = ghFileProcessor.Authenticators,
                Output = ghFileProcessor.Outputs[0]
            };

            element.MetaDataOutput = ghFileProcessor?.MetaData[0];

            element.CheckIfGeometryIsValid();

            return element;
        }

        /// <summary>
        /// Builds the element from the source's OriginalArchive, and that same archive object
        /// becomes its CurrentArchive.
        /// </summary>
        public static GHElement Create(GHSourceDefinition gHSourceDefinition)
        {
            GHFileProcessor ghFileProcessor = new GHFileProcessor(gHSourceDefinition.OriginalArchive);
            GHElement element = new GHElement()
            {
                SourceDefinition = gHSourceDefinition,
                CurrentArchive = gHSourceDefinition.OriginalArchive,
                Document = ghFileProcessor.gH_Document,
                inputs = ghFileProcessor.Inputs,
                authenticators = ghFileProcessor.Authenticators,
                Output = ghFileProcessor.Outputs[0]
            };

            element.MetaDataOutput = ghFileProcessor?.MetaData[0];

            element.CheckIfGeometryIsValid();

            return element;
        }

        #endregion CREATE METHODS


        #endregion Static methods




        /// <summary>
        /// Should take a gH_Archive and Process it
        /// should take care of all the custom inputs, and document wide information
        /// Store all the information, for creation of GHElementDefinition
        /// </summary>
        private class GHFileProcessor
        {
            /// <summary>
            /// Set only when the processor starts from a file or an archive; the document
            /// constructor leaves it null.
            /// </summary>
            internal GH_Archive gH_Archive { get; set; }
            internal GH_Document gH_Document { get; set; }
            internal string filePath { get; set; }
            internal GHSourceDefinition gHSourceDefinition { get; set; }



            /// <summary>
            /// Top-level groups collected during categorization, used to put surrogate params into
            /// the group of the object they replace.
            /// </summary>
            List<GH_Group> AllGroupsInDocument { get; set; } = new List<GH_Group>();

            /// <summary>
            /// Filled by CategorizeComponents; only the input, drop-down, trigger, authenticator
            /// and output lists feed later steps.
            /// </summary>
            List<GH_Component> InputComponents { get; set; } = new List<GH_Component>();
            List<GH_Component> OutputComponents { get; set; } = new List<GH_Component>();
            List<GH_Component> DropdownComponents { get; set; } = new List<GH_Component>();
            List<ISparkComponent> TriggerComponents { get; set; } = new List<ISparkComponent>();
            List<IAuthenticatorComponent> AuthenticatorComponents { get; set; } = new List<IAuthenticatorComponent>();

            /// <summary>
            /// Each source param of an input component, paired with the Anchored, Multiple,
            /// Category and Name values that apply to it.
            /// </summary>
            List<InputDocObject> InputDocObjects { get; set; } = new List<InputDocObject>();
            List<IGH_DocumentObject> OutputDocObjects { get; set; } = new List<IGH_DocumentObject>();
            public List<GHInputBase> Inputs { get; set; } = new List<GHInputBase>();
            public List<GHAuthenticatorInput> Authenticators { get; set; } = new List<GHAuthenticatorInput>();

            public List<GHDropDownInput> dropDownInputs { get; set; } = new List<GHDropDownInput>();

            /// <summary>
            /// Geometry outputs, one per output object; the element keeps the first.
            /// </summary>
            public List<GHOutputBase> Outputs { get; set; } = new List<GHOutputBase>();
            /// <summary>
            /// Metadata outputs, produced only by output objects that are components.
            /// </summary>
            public List<GHOutputBase> MetaData { get; set; } = new List<GHOutputBase>();


            /// <summary>
            /// The steps run in a fixed order: categorizing fills the lists that extraction reads,
            /// and extraction fills the list that creation reads. Drop-down and trigger inputs are
            /// added during extraction, so in Inputs they come before the param inputs.
            /// </summary>
            public GHFileProcessor(string filePath)
            {
                LoadFile(filePath);
                CategorizeComponents();
                ExtractInputParamObjects();
                CreateInputsAndOutputs();
            }

            /// <summary>
            /// The document is extracted from the given archive; the source definition and file
            /// path stay null.
            /// </summary>
            public GHFileProcessor(GH_Archive gH_Archive)
            {
                this.gH_Archive = gH_Archive;
                gH_Document = new GH_Document();
                gH_Archive.ExtractObject(this.gH_Document, "Definition");
                CategorizeComponents();
                ExtractInputParamObjects();
                CreateInputsAndOutputs();
            }

            /// <summary>
            /// Uses the given document directly, so it is changed in place. A document that has no
            /// file path is archived so the source definition has something to hold.
            /// </summary>
            public GHFileProcessor(GH_Document gH_Document)
            {
                this.gH_Document = gH_Document;
                if (gH_Document.FilePath != null)
                {
                    this.gHSourceDefinition = new GHSourceDefinition(gH_Document.FilePath);
                }
                else
                {
                    GH_Archive archive = new GH_Archive();
                    archive.AppendObject(this.gH_Document, "Definition");
                    this.gHSourceDefinition = new GHSourceDefinition(archive);
                }

                CategorizeComponents();
                ExtractInputParamObjects();
                CreateInputsAndOutputs();
            }




            /// <summary>
            /// The archive comes from the source definition, so it is the same archive the element
            /// later uses as both OriginalArchive and CurrentArchive.
            /// </summary>
            void LoadFile(string filePath)
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException();
                }

                gHSourceDefinition = new GHSourceDefinition(filePath);
                gH_Archive = gHSourceDefinition.OriginalArchive;
                this.filePath = filePath;

                gH_Document = new GH_Document();
                gH_Archive.ExtractObject(gH_Document, "Definition");
            }

            /// <summary>
            /// Sorts the top-level objects by a first-match priority: input GUID, drop-down GUID,
            /// ISparkComponent, IAuthenticatorComponent, then output GUID. Every kind except
            /// outputs is solved right away, so its volatile data is ready for extraction; outputs
            /// are solved later in GetParams.
            /// </summary>
            void CategorizeComponents()
            {
                foreach (IGH_DocumentObject doc in gH_Document.Objects)
                {
                    if (doc is GH_Component GH_doc)
                    {
                        if (GH_doc.ComponentGuid == InputComponentID)
                        {
                            GH_doc.CollectData();
                            GH_doc.ComputeData();
                            InputComponents.Add(GH_doc);
                            var sources = GH_doc.Params.Input[0].Sources;
                        }
                        else if (GH_doc.ComponentGuid == DropdownComponentID)
                        {
                            GH_doc.CollectData();
                            GH_doc.ComputeData();
                            DropdownComponents.Add(GH_doc);
                        }
                        else if (GH_doc is ISparkComponent triggerComponent)
                        {
                            GH_doc.CollectData();
                            GH_doc.ComputeData();
                            // Triggers that report themselves invalid after solving are left out.
                            if (triggerComponent.IsValid()) TriggerComponents.Add(triggerComponent);
                        }
                        else if (GH_doc is IAuthenticatorComponent authenticatorComponent)
                        {
                            GH_doc.CollectData();
                            GH_doc.ComputeData();
                            AuthenticatorComponents.Add(authenticatorComponent);
                        }
                        else if (GH_doc.ComponentGuid == OutputComponentID)
                        {
                            OutputComponents.Add(GH_doc);
                            OutputDocObjects.Add(GH_doc);
                        }
                    }
                    else if (doc is GH_Group group)
                    {
                        // Only top-level groups are collected.
                        AllGroupsInDocument.Add(group);
                    }

                }

            }

            /// <summary>
            /// For each input component, the sources wired into its first input become the exposed
            /// params. Optional inputs named Anchored, Multiple, Category and Name supply
            /// per-source values by index, which become IsGlobal, ListAccess, Group and Name on the
            /// InputDocObject.
            /// </summary>
            private void ExtractInputParamObjects()
            {
                foreach (GH_Component inputComponent in InputComponents)
                {
                    List<IGH_Param> sources = inputComponent.Params.Input[0].Sources.ToList();
                    List<bool> anchored = new List<bool>();
                    List<bool> multiple = new List<bool>();
                    List<string> category = new List<string>();
                    List<string> name = new List<string>();
                    if (inputComponent.Params.Input.Count > 1)
                    {
                        // The loop starts at zero, so the first input is also checked, but it is
                        // read only if it carries one of these names.
                        for (int i = 0; i < inputComponent.Params.Input.Count; i++)
                        {
                            IGH_Param extraParam = inputComponent.Params.Input[i];
                            if (extraParam.Name == "Anchored")
                            {
                                if (extraParam is Param_Boolean paramBoolean)
                                {
                                    if (paramBoolean.VolatileData.DataCount > 0)
                                    {
                                        // Volatile data is flattened in place into branch zero
                                        // before reading; when no data has been computed, the
                                        // persistent values are used instead.
                                        paramBoolean.VolatileData.Flatten(null);
                                        foreach (GH_Boolean item in paramBoolean.VolatileData.get_Branch(0))
                                        {
                                            anchored.Add(item.Value);
                                        }
                                    }
                                    else
                                    {
                                        anchored = paramBoolean.PersistentData.FlattenData().Select(x => x.Value).ToList();
                                    }
                                }
                            }
                            else if (extraParam.Name == "Multiple")
                            {
                                if (extraParam is Param_Boolean paramBoolean)
                                {
                                    if (paramBoolean.VolatileData.DataCount > 0)
                                    {
                                        paramBoolean.VolatileData.Flatten(null);
                                        foreach (GH_Boolean item in paramBoolean.VolatileData.get_Branch(0))
                                        {
                                            multiple.Add(item.Value);
                                        }
                                    }
                                    else
                                    {
                                        multiple = paramBoolean.PersistentData.FlattenData().Select(x => x.Value).ToList();
                                    }
                                }
                            }
                            else if (extraParam.Name == "Category")
                            {
                                if (extraParam is Param_String paramString)
                                {
                                    if (paramString.VolatileData.DataCount > 0)
                                    {
                                        paramString.VolatileData.Flatten(null);
                                        foreach (GH_String item in paramString.VolatileData.get_Branch(0))
                                        {
                                            category.Add(item.Value);
                                        }
                                    }
                                    else
                                    {
                                        category = paramString.PersistentData.FlattenData().Select(x => x.Value).ToList();
                                    }
                                }
                            }
                            else if (extraParam.Name == "Name")
                            {
                                if (extraParam is Param_String paramString)
                                {
                                    if (paramString.VolatileData.DataCount > 0)
                                    {
                                        paramString.VolatileData.Flatten(null);
                                        foreach (GH_String item in paramString.VolatileData.get_Branch(0))
                                        {
                                            name.Add(item.Value);
                                        }
                                    }
                                    else
                                    {
                                        name = paramString.PersistentData.FlattenData().Select(x => x.Value).ToList();
                                    }
                                }
                            }
                        }
                    }

                    // An option with no values falls back to a single default, so the indexing
                    // below always has at least one element.
                    if (anchored.Count == 0) { anchored.Add(false); }
                    if (multiple.Count == 0) { multiple.Add(false); }
                    if (category.Count == 0) { category.Add(string.Empty); }
                    if (name.Count == 0) { name.Add(string.Empty); }


                    for (int i = 0; i < sources.Count; i++)
                    {
                        // A shorter list repeats its last value. Example: three sources with
                        // anchored [true, false] use indices 0, 1, 1, which gives true, false,
                        // false.
                        int anchoredIndex = i >= anchored.Count ? anchored.Count - 1 : i;
                        int multipleIndex = i >= multiple.Count ? multiple.Count - 1 : i;
                        int categoryIndex = i >= category.Count ? category.Count - 1 : i;
                        int nameIndex = i >= name.Count ? name.Count - 1 : i;
                        // RefinePersistentParam may swap the source for a new surrogate param, and
                        // the surrogate is what gets wrapped.
                        this.InputDocObjects.Add(new InputDocObject(RefinePersistentParam(sources[i]), anchored[anchoredIndex], multiple[multipleIndex], category[categoryIndex], name[nameIndex]));
                    }
                }

                // Handle drop downs
                foreach (GH_Component component in DropdownComponents)
                {
                    if (component is IDropDownComponent drop)
                    {
                        GHDropDownInput dropDown = new GHDropDownInput(drop);
                        // A drop-down that feeds another drop-down downstream is marked as a
                        // parent.
                        if (gH_Document.FindAllDownstreamObjects(component).Select(x => x.ComponentGuid).Contains(DropdownComponentID))
                        {
                            dropDown.IsParent = true;
                        }
                        Inputs.Add(dropDown);
                    }
                }


                // Handle triggers
                foreach (ISparkComponent trigger in TriggerComponents)
                {
                    GHSparkInput sparkInput = new GHSparkInput(trigger);
                    this.Inputs.Add(sparkInput);
                }
            }




            /// <summary>
            /// Wraps each collected param, skipping unsupported and locked objects, then builds the
            /// authenticator wrappers and outputs.
            /// </summary>
            void CreateInputsAndOutputs()
            {
                foreach (InputDocObject doc in InputDocObjects)
                {
                    GHInputBase input = GetInputBase(doc.GH_DocumentObject);
                    if (input != null)
                    {
                        if (doc.GH_DocumentObject is GH_ActiveObject activeObject)
                        {
                            if (activeObject.Locked)
                            {
                                continue;
                            }
                            // An input is marked as a parent when any object downstream of it is a
                            // drop-down component.
                            if (gH_Document.FindAllDownstreamObjects(activeObject).Select(x => x.ComponentGuid).Contains(DropdownComponentID))
                            {
                                input.IsParent = true;
                            }
                        }
                        input.GlobalParameter = doc.IsGlobal;
                        // Multiple maps to list access; otherwise the input has item access.
                        input.ParamAccess = doc.ListAccess ? GH_ParamAccess.list : GH_ParamAccess.item;
                        input.Group = doc.Group;
                        input.Name = doc.Name;
                        this.Inputs.Add(input);
                    }
                }


                foreach (IAuthenticatorComponent authenticator in AuthenticatorComponents)
                {
                    GHAuthenticatorInput authenticatorInput = new GHAuthenticatorInput(authenticator);
                    Authenticators.Add(authenticatorInput);
                }



                foreach (IGH_DocumentObject outputDoc in OutputDocObjects)
                {
                    // A param output yields geometry only; a component output yields both geometry
                    // and metadata.
                    GetParams(outputDoc, out GHOutputBase geoOutput, out GHOutputBase metaDataOutput);
                    if (geoOutput != null)
                    {
                        this.Outputs.Add(geoOutput);
                    }

                    if (metaDataOutput != null)
                    {
                        this.MetaData.Add(metaDataOutput);
                    }
                }


            }



            /// <summary>
            /// Needs more than one recipient. It returns the first recipient's name unless that
            /// name is "input" in any case, and then returns the second; with zero or one recipient
            /// it returns an empty string.
            /// </summary>
            string GetDefaultInputName(GH_ActiveObject docObject)
            {
                if (docObject is IGH_Param param)
                {
                    var recps = param.Recipients;
                    if (recps.Count > 1)
                    {
                        if (recps[0].Name.ToLower() == "input") { return recps[1].Name; }
                        return recps[0].Name;
                    }

                }
                return "";
            }


            /// <summary>
            /// An output component is solved first, so its params hold data. Geometry is read from
            /// output index 1 and metadata from input index 3, so the component must have at least
            /// that many params.
            /// </summary>
            void GetParams(IGH_DocumentObject gH_DocumentObject, out GHOutputBase geoOutput, out GHOutputBase metaDataOutput)
            {
                geoOutput = null;
                metaDataOutput = null;

                // Geo Related
                if (gH_DocumentObject is IGH_Param param) // GH_Params
                {
                    geoOutput = new GHGeometryOutput(param);
                }
                else if (gH_DocumentObject is GH_Component component)
                {
                    component.CollectData();
                    component.ComputeData();

                    IGH_Param geoParam = component.Params.Output[1];
                    geoOutput = new GHGeometryOutput(geoParam);

                    IGH_Param metaDataParam = component.Params.Input[3];
                    metaDataOutput = new GHMetaDataOutput(metaDataParam);
                }

            }


            /// <summary>
            /// Turns a persistent param whose value comes from upstream wires into a standalone
            /// surrogate that holds that computed value as persistent data. The surrogate takes
            /// over the recipients, the group and the position, and the original param, or the
            /// component that owns it, is removed from the document. Non-persistent params, params
            /// owned by a drop-down, and params that already have persistent data and no volatile
            /// data are returned unchanged.
            /// </summary>
            IGH_DocumentObject RefinePersistentParam(IGH_Param gH_Param)
            {
                gH_Param.CollectData();
                gH_Param.ComputeData();

                if (typeof(GH_PersistentParam<>).IsSubclassOfRawGeneric(gH_Param.GetType()) == false)
                {
                    return gH_Param;
                }

                if (gH_Param.Attributes?.Parent?.DocObject is IDropDownComponent)
                {
                    return gH_Param;
                }


                // Doesn't seem to copy the Source List
                IGH_DocumentObject surrogate = Instances.ComponentServer.EmitObject(gH_Param.ComponentGuid);

                // The persistent members are reached by reflection because the generic type
                // argument of GH_PersistentParam is not known here.
                int persistentCount = (int)gH_Param.InvokeGetter("PersistentDataCount");
                if (persistentCount > 0 && gH_Param.VolatileData.DataCount == 0)
                {
                    // The surrogate emitted above is never added to the document on this path.
                    return gH_Param;
                }




                // The recipients are copied to a list before any rewiring, so the list stays
                // stable while they are changed.
                List<IGH_Param> recps = new List<IGH_Param>(gH_Param.Recipients);

                var persData = (IGH_Structure)gH_Param.InvokeGetter("PersistentData");
                // Clearing first makes the merge replace the persistent data instead of appending
                // to it.
                persData.Clear();
                IGH_Structure volData = gH_Param.VolatileData;
                object dupData = volData.InvokeMethod("Duplicate");    // Duplicate to prevent the persistent data emptying it
                persData.InvokeMethod("MergeStructure", dupData);
                // The computed volatile data is cleared once it has been copied into persistent
                // data.
                volData.Clear();

                // Kill references of Persistent data 
                KillPersistentDataReferences(persData);

                surrogate.InvokeMethod("SetPersistentData", persData);


                // A failed insert aborts the whole processing with a plain Exception.
                if (!this.gH_Document.AddObject(surrogate, true, int.MaxValue))
                {
                    throw new Exception();
                }

                // Fix position
                IGH_DocumentObject parentObject = gH_Param.Attributes.Parent?.DocObject;
                PointF oldPivot = gH_Param.Attributes.Pivot;

                foreach (IGH_Param recp in recps)
                {
                    // Recipients are rewired before the original is removed, so their connections
                    // move to the surrogate.
                    recp.ReplaceSource(gH_Param, (IGH_Param)surrogate);
                }

                // A floating param stands in for itself; for a param that belongs to a component,
                // the whole component is replaced and removed.
                if (parentObject == null) { parentObject = gH_Param; }
                GH_Group parentGroup = GetParentGroup(parentObject);
                if (parentGroup != null)
                {
                    parentGroup.AddObject(surrogate.InstanceGuid);
                }

                // The pivot is taken from the object being removed, so the surrogate appears where
                // that object was.
                oldPivot = parentObject.Attributes.Pivot;

                this.gH_Document.RemoveObject(parentObject, false);
                surrogate.Attributes.Pivot = oldPivot;

                surrogate.ExpirePreview(true);
                surrogate.Attributes.ExpireLayout();


                return surrogate;
            }

            /// <summary>
            /// Returns the first top-level group whose member ids include the object's
            /// InstanceGuid, or null when there is none.
            /// </summary>
            GH_Group GetParentGroup(IGH_DocumentObject gH_Component)
            {
                foreach (var group in AllGroupsInDocument)
                {
                    if (group.ObjectIDs.Contains(gH_Component.InstanceGuid))
                    {
                        return group;
                    }
                }
                return null;
            }

            /// <summary>
            /// Clears ReferenceID on referenced geometric goo, after making sure its geometry is
            /// loaded, so the values are stored inside the definition. Items whose geometry cannot
            /// be loaded keep their reference.
            /// </summary>
            void KillPersistentDataReferences(IGH_Structure gH_Structure)
            {
                for (int i = 0; i < gH_Structure.PathCount; i++)
                {
                    GH_Path path = gH_Structure.get_Path(i);
                    var branch = gH_Structure.get_Branch(path);
                    for (int j = 0; j < branch.Count; j++)
                    {

                        if (branch[j] is IGH_GeometricGoo goo)
                        {
                            if (goo.IsReferencedGeometry)
                            {
                                if (goo.IsGeometryLoaded)
                                {
                                    goo.ReferenceID = Guid.Empty;
                                }
                                else if (goo.LoadGeometry())
                                {
                                    goo.ReferenceID = Guid.Empty;
                                }
                            }
                        }
                    }
                }
            }
        }






















        /// <summary>
        /// Carries one source param and its options from extraction to creation; IsGlobal comes
        /// from Anchored, ListAccess from Multiple and Group from Category.
        /// </summary>
        private class InputDocObject
        {
            public IGH_DocumentObject GH_DocumentObject { get; set; }
            public bool IsGlobal { get; set; }
            public bool ListAccess { get; set; }
            public string Group { get; set; }
            public string Name { get; set; }


            public InputDocObject(IGH_DocumentObject gH_DocumentObject, bool isGlobal, bool listAccess, string group, string name)
            {
                GH_DocumentObject = gH_DocumentObject;
                IsGlobal = isGlobal;
                ListAccess = listAccess;
                Group = group;
                Name = name;
            }
        }
    }
}
