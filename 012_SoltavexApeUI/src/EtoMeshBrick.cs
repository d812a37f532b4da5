/*
 * Shows a mesh input as an Eto panel in one of two modes. Built from an adapter and binder index,
 * it reads the binder's mesh list and shows the first mesh's vertex, face and n-gon counts,
 * closedness and volume. On every Value change it writes the list back to the binder, updates the
 * definition table and redraws. Built from a mesh list and a document object ID, it becomes a
 * quick-edit panel whose Value changes replace that document object inside one undo record. Both
 * modes read the first list element, so the list must hold at least one mesh.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Soltavex.Ape.Core;
using Soltavex.Ape.RhinoUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.UI
{
    public class EtoMeshBrick : EtoBrickBase<List<Mesh>>
    {
        #region Local Variables
        /// <summary>
        /// Display strings for the first mesh's statistics. SetProperties and the quick-edit
        /// constructor fill these fields directly, so no change events fire during setup.
        /// </summary>
        private string tempMeshVertexCount;
        private string tempMeshClosed;
        private string tempMeshFaceCount;
        private string tempMeshNgons;
        private string tempMeshVolume;
        #endregion

        #region Public Properties
        // Brick Quick Edit Variables
        public string BrickMeshVertexCount { get { return tempMeshVertexCount; } set { tempMeshVertexCount = value; OnPropertyChanged(); } }
        public string BrickMeshClosed { get { return tempMeshClosed; } set { tempMeshClosed = value; OnPropertyChanged(); } }
        public string BrickMeshFaceCount { get { return tempMeshFaceCount; } set { tempMeshFaceCount = value; OnPropertyChanged(); } }
        public string BrickMeshNgons { get { return tempMeshNgons; } set { tempMeshNgons = value; OnPropertyChanged(); } }
        public string BrickMeshVolume { get { return tempMeshVolume; } set { tempMeshVolume = value; OnPropertyChanged(); } }
        /// <summary>
        /// Index into EtoUIProperties.BBoxComputeModeCollection, chosen in the quick-edit value
        /// list. It is read only when the minimal bounding box button is clicked.
        /// </summary>
        private int tempBBoxComputationIndex { get; set; }
        public int BBoxComputationIndex { get { return tempBBoxComputationIndex; } set { tempBBoxComputationIndex = value; OnPropertyChanged(); } }

        /// <summary>
        /// Looks up the binder by position in the adapter's ControlBinders. It yields null when the
        /// index is past the end, when the adapter or list is null, or when that slot is not a
        /// MeshPickerBinder. The binder constructor dereferences it without a check, so a valid
        /// index is a precondition.
        /// </summary>
        public MeshPickerBinder Binder => (BinderIndex < Adapter?.ControlBinders?.Count) ? Adapter?.ControlBinders[BinderIndex] as MeshPickerBinder : null;
        #endregion

        #region Private Properties
        /// <summary>
        /// Runs parallel to sharedPropertyNames and to the values lists built in both layouts.
        /// Entry i is the label for property i, so all three lists must keep the same order and
        /// length.
        /// </summary>
        private List<string> sharedPropertyLabelNames { get; } = new List<string>()
        {
            PromptMessages.etoPropMeshVertexCount,
            PromptMessages.etoPropMeshIsClosed,
            PromptMessages.etoPropMeshFaceCount,
            PromptMessages.etoPropMeshHasNgons,
            PromptMessages.etoPropMeshVolume,
        };

        /// <summary>
        /// Names the display controls bind to. Each must match a public property of this class
        /// exactly.
        /// </summary>
        private List<string> sharedPropertyNames { get; } = new List<string>()
        {
            "BrickMeshVertexCount",
            "BrickMeshClosed",
            "BrickMeshFaceCount",
            "BrickMeshNgons",
            "BrickMeshVolume",
        };
        #endregion

        /// <summary>
        /// Order matters here. SetProperties needs Adapter and BinderIndex already set, and the
        /// layout built afterwards reads the statistics and expanded state that SetProperties
        /// fills.
        /// </summary>
        public EtoMeshBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickMesh);

            SetProperties();
            SetHeader(this, Binder, getObjectClick);
            // In multiple-pick mode the header button is replaced after SetHeader, and its first
            // child gets the MultiSelect handler. The layout then shows ListDataStore instead of
            // the statistics.
            if (!Binder.PickMultiple)
            {
                Content = GetBrickBorderLayout(GetLayout());
            }
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickMeshes);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // Each Value change, whether from a single pick or MultiSelect, is pushed to the
            // binder along with the expanded state. The definition table is then modified so all
            // instances update, and only then is the viewport redrawn.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    ApeDefinitionTable.Modify(Adapter, ((IRhinoUIAdapter)Adapter).UpdateAllInstances, true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        /// <summary>
        /// Keeps only meshes that report IsValid, so if every picked mesh is invalid, Value becomes
        /// an empty list. Value is assigned before ListDataStore, so the binder is updated before
        /// the list strings change.
        /// </summary>
        private void MultiSelect(object sender, MouseEventArgs e)
        {
            var getObjRefs = GeometryOps.GHGetMultipleObjects(ObjectType.Mesh);
            if (getObjRefs != null && getObjRefs.Count > 0)
            {
                List<Mesh> meshes = new List<Mesh>();
                foreach (var objRef in getObjRefs)
                {
                    if (objRef.Mesh().IsValid)
                        meshes.Add(objRef.Mesh());
                }
                Value = meshes;
                ListDataStore = UIStringOperations.GetMeshListStrings(meshes);
            }
            else
            {
                Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        /// <summary>
        /// Quick-edit constructor: no adapter or binder is involved, and RhinoObj is looked up in
        /// the active document by ID.
        /// </summary>
        public EtoMeshBrick(List<Mesh> meshes, Guid ID)
        {
            this.currentValue = meshes;
            this.RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // Value returns the list just assigned to currentValue; an empty list throws here.
            this.tempMeshClosed = Value[0].IsClosed.ToString();
            this.tempMeshVertexCount = Value[0].Vertices.Count.ToString();
            this.tempMeshFaceCount = Value[0].Faces.Count.ToString();
            this.tempMeshNgons = Value[0].Ngons.Count.ToString();
            // Volume is rounded to UIStyles.etoPanelRounding decimal places before it is turned
            // into text.
            this.tempMeshVolume = Math.Round(Value[0].Volume(), UIStyles.etoPanelRounding).ToString();

            Content = GetQuickEditLayout();

            // When Value changes, the document object is replaced rather than edited. Its
            // attributes are copied, the old object is deleted, and Value[0] is added with those
            // attributes. RhinoObjID then tracks the new object, so the next change deletes the
            // right one.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value" && e.PropertyName == "Value")
                {
                    uint undo = RhinoDoc.ActiveDoc.BeginUndoRecord(@"Updating Brep Object");
                    // Any exception is swallowed, but the finally block still closes the undo
                    // record, returns focus to the main window and redraws, on both the success
                    // and the failure path.
                    try
                    {
                        ObjectAttributes attributes = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
                        RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                        var newID = RhinoDoc.ActiveDoc.Objects.AddMesh(Value[0], attributes);
                        RhinoObjID = newID;
                        RhinoDoc.ActiveDoc.Objects.Select(newID);
                        return;
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        RhinoDoc.ActiveDoc.EndUndoRecord(undo);
                        RhinoApp.SetFocusToMainWindow();
                        RhinoDoc.ActiveDoc.Views.Redraw();
                    }
                }
            };

            ApplyBrickStyles(this);
        }
        /// <summary>
        /// Copies the binder's list and the first mesh's statistics into the backing fields.
        /// Binder.Value must be non-null and non-empty, or the indexing throws.
        /// </summary>
        public void SetProperties()
        {
            this.currentValue = Binder.Value;
            this.tempMeshClosed = Binder.Value[0].IsClosed.ToString();
            this.tempMeshVertexCount = Binder.Value[0].Vertices.Count.ToString();
            this.tempMeshFaceCount = Binder.Value[0].Faces.Count.ToString();
            this.tempMeshNgons = Binder.Value[0].Ngons.Count.ToString();
            this.tempMeshVolume = Math.Round(Binder.Value[0].Volume(), UIStyles.etoPanelRounding).ToString();
            ListDataStore = UIStringOperations.GetMeshListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        #region Layouts
        #region GetLayout
        private Control GetLayout()
        {
            // The row count comes from reflection over the public properties of EtoMeshBrick,
            // including inherited ones, plus two. That exceeds the five statistic rows this layout
            // adds.
            TableLayout brickLayout = new TableLayout(2, typeof(EtoMeshBrick).GetProperties().Length + 2);

            EtoBrickBase<List<Mesh>>.InitializeBrickLayout(brickLayout, Expander, HeaderButton);
            List<string> values = new List<string>()
            {
                BrickMeshVertexCount,
                BrickMeshClosed,
                BrickMeshFaceCount,
                BrickMeshNgons,
                BrickMeshVolume
            };
            // Builds one label and one bound display control per statistic, pairing the three
            // lists by index.
            GetBrickLayoutDisplayComponentLists(this, sharedPropertyLabelNames, values, sharedPropertyNames, out List<Control> labels, out List<Control> inputs);
            ExpandCollapseLayout(IsBrickExpanded, brickLayout, labels, inputs);
            // Reruns the expand or collapse whenever the expander toggles, reusing the same label
            // and input lists.
            Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(Expander.Value, brickLayout, labels, inputs);
                }
            };
            return brickLayout;
        }

        /// <summary>
        /// Quick-edit layout: three titled sections stacked vertically, holding the statistics, a
        /// minimal bounding box tool, and an array transform group for the document object.
        /// </summary>
        private Control GetQuickEditLayout()
        {
            StackLayout masterLayout = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            TableLayout childLayout = new TableLayout(2, 6);
            childLayout.SetColumnScale(0, true);
            childLayout.SetColumnScale(1, true);

            List<string> values = new List<string>()
            {
                BrickMeshVertexCount,
                BrickMeshClosed,
                BrickMeshFaceCount,
                BrickMeshNgons,
                BrickMeshVolume
            };
            GetBrickLayoutDisplayComponentLists(this, sharedPropertyLabelNames, values, sharedPropertyNames, out List<Control> labels, out List<Control> inputs);
            ExpandLayout(childLayout, labels, inputs, 0);

            TableLayout functionLayout = new TableLayout(2, 12);
            functionLayout.SetColumnScale(0, true);
            functionLayout.SetColumnScale(1, true);

            List<Control> Labels = new List<Control>();
            List<Control> Inputs = new List<Control>();

            var bboxComputeModeLabel = new ApeEtoCustomLabelExpanded("Computation Mode");
            // Bound through reflection to BBoxComputationIndex, so picking an entry writes the
            // index back through that property and raises its change.
            var bboxComputeModeValueList = new ApeEtoCustomValueList(this, GetType().GetProperty("BBoxComputationIndex"), EtoUIProperties.BBoxComputeModeCollection, BBoxComputationIndex);

            var minBBoxButton = new ApeEtoCustomButton("Try Get Minimal BBox");
            // The lambda reads Value[0] and BBoxComputationIndex at click time, so it uses the
            // current mesh and mode rather than those at construction.
            minBBoxButton.Children.ToList()[0].MouseDown += (o, e) => { GenerateMinBBox(o, e, Value[0], BBoxComputationIndex); };

            Labels.AddRange(new List<Control>() { bboxComputeModeLabel, bboxComputeModeValueList });
            // The empty Label keeps both lists at two entries, so the controls pair up index by
            // index.
            Inputs.AddRange(new List<Control>() { new Label() { }, minBBoxButton });

            ExpandLayout(functionLayout, Labels, Inputs, 0);

            masterLayout.Items.Add(GetTitledBrickBorderLayout(childLayout, "Properties"));
            masterLayout.Items.Add(GetTitledBrickBorderLayout(functionLayout, "Functions"));
            // The transform group receives the object ID and RhinoObj that are current when this
            // layout is built.
            masterLayout.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return masterLayout;
        }
        #endregion

        /// <summary>
        /// Single-pick handler that wraps the picked mesh in a one-item list. Assigning Value fires
        /// the binder update set up in the constructor.
        /// </summary>
        private void getObjectClick(object sender, MouseEventArgs e)
        {
            var getObjRef = GeometryOps.GetGenericObject(ObjectType.Mesh);
            if (getObjRef != null)
            {
                this.Value = new List<Mesh>() { getObjRef.Mesh() };
            }
            else
            {
                Rhino.RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }
        #endregion
    }
}
