/*
 * Builds an Eto panel for one Rhino polyline object. It shows area, length, vertex coordinates and
 * segment lengths, and offers actions to close the polyline, delete a vertex or segment, extract
 * vertices or segment midpoints, and add a minimal bounding box. Edits change the Value polyline
 * in place, then ReplaceObjectHelper deletes the Rhino object and adds the polyline back under a
 * new id, moving GeometryId, RhinoObjID and RhinoObj to that id so later lookups find it. Picking
 * a row in the vertex or segment list moves the shared highlight conduit, and the next Rhino
 * selection or deselection event turns the conduit off and unsubscribes the panel's handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Eto.Forms;
using Serilog;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape.Core;
using RhiUtils = Soltavex.Ape.RhinoUtils.Utilities;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// The base type is built on IEnumerable&lt;Polyline&gt;, but the panel holds a single Polyline
    /// in Value; the multi-polyline constructor keeps only the first one.
    /// </summary>
    public class EtoPolylineBrick : EtoBrickBase<IEnumerable<Polyline>>
    {
        /// <summary>
        /// Area returns this for a null or open polyline, and when the area computation gives back
        /// null.
        /// </summary>
        private const string NO_AREA_MESSAGE = "No Area";

        /// <summary>
        /// Polyline is a class, so this is the same instance the constructor received, and in-place
        /// edits change that object as well.
        /// </summary>
        private Polyline tempValue; // Used for handling two way UI binding acitions

        /// <summary>
        /// Position in Value's point list, written by the vertex ListBox through its SelectedIndex
        /// binding.
        /// </summary>
        private int selectedVertexIndex;
        /// <summary>
        /// Segment number, from 0 to Value.Count - 2, written by the segment ListBox.
        /// </summary>
        private int selectedSegmentIndex;

        /// <summary>
        /// The chosen mode is stored here and on the shared view-model singleton, so the next panel
        /// built starts with the same mode.
        /// </summary>
        public int BBoxComputationIndex
        {
            get => tempBBoxComputationIndex;
            set
            {
                tempBBoxComputationIndex = value;
                OnPropertyChanged(nameof(BBoxComputationIndex));
                RhiObjVMSingleton.GetInstance().vanillaBBox_Mode = value;
            }
        }

        /// <summary>
        /// Seeded from the singleton when the panel is constructed.
        /// </summary>
        private int tempBBoxComputationIndex { get; set; } = RhiObjVMSingleton.GetInstance().vanillaBBox_Mode;

        /// <summary>
        /// Every panel uses this one conduit instance, so the viewport shows whatever the last
        /// panel set.
        /// </summary>
        private PolylineSubObjectSelectionHighlightConduit highlighConduit =
            PolylineSubObjectSelectionHighlightConduit.Instance;

        /// <summary>
        /// InitializeValues has already assigned Content; it is built again here and then styled.
        /// </summary>
        public EtoPolylineBrick(Polyline pline, Guid geometryId)
        {
            InitializeValues(pline, geometryId);

            Content = GetLayout();
            ApplyBrickStyles(this);
        }

        /// <summary>
        /// First throws if plines is empty. Unlike the single-polyline constructor, this one also
        /// rewrites the Rhino object whenever Value is assigned.
        /// </summary>
        public EtoPolylineBrick(IEnumerable<Polyline> plines, Guid geometryId)
        {
            InitializeValues(plines.First(), geometryId);

            PropertyChanged += (o, e) =>
            {
                // Only assigning Value raises this event; in-place edits go through
                // ReplaceObjectHelper instead.
                if (e.PropertyName == nameof(Value))
                {
                    if (Value[0].IsValid) // Ensure that the input produces a valid value
                    {
                        ReplaceGeometry();
                    }
                    else
                    {
                        RhinoApp.WriteLine("Entered invalid value.");
                    }

                    // The conduit is switched off whether or not the geometry was replaced.
                    FinalizeConduit();
                }
            };

            ApplyBrickStyles(this);
        }

        // For quickly updating the Polyline which is displayed in Rhino.
        // Should always be followed by resetting the value to the current rhino object state
        private void ReplaceGeometry()
        {
            // The object is deleted and added again under a new id, which then replaces the bound
            // ids, so a second call finds the current object.
            var polyline = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);

            // If the object is no longer in the document, nothing is deleted or added.
            if (polyline == null)
            {
                Log.Error($"Failed to locate bound polyline {RhinoObjID}");
                return;
            }

            // Capture object attributes to apply to the new Curve
            var attributes = polyline.Attributes.Duplicate();

            // The shape changes by deleting the object and adding a new one; the duplicated
            // attributes carry settings such as the layer over to it.
            RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);

            var id = RhinoDoc.ActiveDoc.Objects.AddPolyline(Value, attributes);
            // All three id fields must point to the new object, or the next FindId would look for
            // the deleted one.
            GeometryId = id;
            RhinoObjID = id;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(id);
            RhinoDoc.ActiveDoc.Objects.Select(id);
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing in C#, so repeated calls have no
        /// further effect.
        /// </summary>
        private void DisableEventHandlers()
        {
            RhinoDoc.SelectObjects -= OnSelectObjects;
            RhinoDoc.DeselectAllObjects -= OnDeselectObjects;
            // DeselectObjects reuses OnSelectObjects because both cases only need to end the
            // highlight.
            RhinoDoc.DeselectObjects -= OnSelectObjects;
        }


        /// <summary>
        /// Any selection change in Rhino ends the highlight session. The handlers fire once and are
        /// attached again only by InitializeValues.
        /// </summary>
        private void OnSelectObjects(object o, RhinoObjectSelectionEventArgs e)
        {
            FinalizeConduit();
            DisableEventHandlers();
        }

        private void OnDeselectObjects(object o, RhinoDeselectAllObjectsEventArgs e)
        {
            FinalizeConduit();
            DisableEventHandlers();
        }

        public void FinalizeConduit()
        {
            highlighConduit.Enabled = false;
            DisableEventHandlers();
        }

        /// <summary>
        /// Must run before any layout is built, because the bindings and the highlight read Value,
        /// and SegmentAt(0) needs at least two points.
        /// </summary>
        private void InitializeValues(Polyline pline, Guid geometryId)
        {
            tempValue = pline;
            GeometryId = geometryId;
            RhinoObjID = geometryId;
            // RhinoObj is null if the id is not found in the active document.
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);

            Content = GetLayout();

            // The highlight starts at the first segment and first vertex, matching the list
            // indices, which both start at 0.
            highlighConduit.HighlightedSegment = Value.SegmentAt(0);
            highlighConduit.HighlightedVertex = Value[0];
            // The conduit is enabled only if the shared setting says so, but the Rhino event
            // subscriptions below are made either way.
            highlighConduit.Enabled = RhiObjVMSingleton.GetInstance().IsPolylineHighlightEnabled;
            RhinoDoc.SelectObjects += OnSelectObjects;
            RhinoDoc.DeselectAllObjects += OnDeselectObjects;
            RhinoDoc.DeselectObjects += OnSelectObjects;
        }

        /// <summary>
        /// Returns a vertical stack of three titled groups: properties, functions and transform.
        /// </summary>
        private Control GetLayout()
        {
            StackLayout stackLayout = new StackLayout();
            stackLayout.Orientation = Orientation.Vertical;
            stackLayout.HorizontalContentAlignment = HorizontalAlignment.Stretch;

            // Two equally scaled columns; the first five rows keep their natural height.
            TableLayout propertiesLayout = new TableLayout(2, 6);
            propertiesLayout.SetColumnScale(0, true);
            propertiesLayout.SetColumnScale(1, true);

            // Create row splits
            propertiesLayout.SetRowScale(0, false);
            propertiesLayout.SetRowScale(1, false);
            propertiesLayout.SetRowScale(2, false);
            propertiesLayout.SetRowScale(3, false);
            propertiesLayout.SetRowScale(4, false);

            // Do init for the labels and value displays for these properties
            List<string> propertyLabelStrings = new List<string>()
            {
                PromptMessages.etoPropRectArea,
                PromptMessages.etoPropCurveLength
            };

            // These three lists run in step: prompt text, property name and current string, for
            // Area and then Length.
            List<string> propertyDisplayNames = new List<string>()
            {
                "Area", "Length"
            };

            // Read once here, so these strings hold the values at the moment the layout is built.
            List<string> propertyDisplayStrings = new List<string>()
            {
                Area, Length
            };

            GetBrickLayoutDisplayComponentLists(this, propertyLabelStrings, propertyDisplayStrings, propertyDisplayNames,
                out List<Control> labels, out List<Control> displayStringValues);

            foreach (Control control in labels)
            {
                control.Height = 24;
            }

            foreach (Control control in displayStringValues)
            {
                control.Height = 24;
            }

            // Labels
            ApeEtoCustomLabelExpanded pointCoordinatesLabel =
                new ApeEtoCustomLabelExpanded(PromptMessages.etoPropPointCoordinates);
            
            // DataStore comes from PointCoordinates, and SelectedIndex binds both ways to
            // SelectedVertexIndex, whose setter moves the highlight.
            ListBox vertexInteractionList = new ListBox();
            vertexInteractionList.Bind<IEnumerable<object>>("DataStore", this, nameof(PointCoordinates));
            vertexInteractionList.Bind<int>("SelectedIndex", this, nameof(SelectedVertexIndex));

            ButtonMenuItem deleteVertexCommand = new ButtonMenuItem() { Text = "Delete" };
            // Enabled follows CanDeleteSelectedVertex, so the menu item is greyed out once
            // deleting would leave fewer than three points.
            deleteVertexCommand.Bind<bool>("Enabled", this, nameof(CanDeleteSelectedVertex));
            deleteVertexCommand.Click += DeleteVertex_Click;

            vertexInteractionList.ContextMenu = new ContextMenu(deleteVertexCommand);

            ApeEtoCustomLabelExpanded lineSegmentCoordinatesLabel = new ApeEtoCustomLabelExpanded("Segments");

            ListBox segmentInteractionList = new ListBox();
            segmentInteractionList.Bind<IEnumerable<object>>("DataStore", this, nameof(SegmentLengths));
            segmentInteractionList.Bind<int>("SelectedIndex", this, nameof(SelectedSegmentIndex));

            ButtonMenuItem deleteSegmentCommand = new ButtonMenuItem() { Text = "Delete" };
            deleteSegmentCommand.Bind<bool>("Enabled", this, nameof(CanDeleteSelectedSegment));
            deleteSegmentCommand.Click += DeleteSegment_Click;

            segmentInteractionList.ContextMenu = new ContextMenu(deleteSegmentCommand);

            // Both lists are fixed at 60 pixels high.
            vertexInteractionList.Height = segmentInteractionList.Height = 60;

            RhiObjVMSingleton vmAccess = RhiObjVMSingleton.GetInstance();

            // Populate both layout objects 
            ApeEtoCustomLabelExpanded highlightConduitLabel = new ApeEtoCustomLabelExpanded("Highlight Subobjects");
            ApeEtoCustomCheckBox highlightConduitCheckBox =
                new ApeEtoCustomCheckBox(vmAccess.IsPolylineHighlightEnabled);
            // The checkbox is built with the shared setting's current value and bound to that same
            // setting.
            highlightConduitCheckBox.Bind<double>("Value", vmAccess, nameof(vmAccess.IsPolylineHighlightEnabled));
            (highlightConduitCheckBox.Children.ToList()[0] as CheckBox).CheckedChanged +=
                HighlightConduitCheckBox_CheckedChanged;

            highlightConduitLabel.Height = 24;
            highlightConduitCheckBox.Height = 24;

            // These are appended after the Area and Length rows, in the same order as their
            // partners added to displayStringValues below.
            labels.AddRange(new List<Control>()
            {
                pointCoordinatesLabel, vertexInteractionList, highlightConduitLabel
            });

            displayStringValues.AddRange(new List<Control>()
            {
                lineSegmentCoordinatesLabel, segmentInteractionList, highlightConduitCheckBox
            });

            ExpandLayout(propertiesLayout, labels, displayStringValues);

            // Two equal columns with room for twelve rows; only four rows are filled.
            TableLayout functionsLayout = new TableLayout(2, 12);
            functionsLayout.SetColumnScale(0, true);
            functionsLayout.SetColumnScale(1, true);

            List<Control> actionLabels = new List<Control>();
            List<Control> actionButtons = new List<Control>();

            ApeEtoCustomButton makeClosedCommandButton = new ApeEtoCustomButton("Close Polyline");
            // The binding and the command are attached to the wrapper's first child, cast to
            // Button.
            var mbtn = (makeClosedCommandButton.Children.ToList()[0] as Button);
            mbtn.Bind<bool>("Enabled", this, nameof(CanMakeClosed));
            // The wrapper's Enabled is set once from the current state, while the inner button's
            // Enabled stays bound to CanMakeClosed.
            makeClosedCommandButton.Enabled = CanMakeClosed;
            mbtn.Command = MakeClosedCommand;

            ApeEtoCustomButton extractMidPointsCommandButton = new ApeEtoCustomButton("Extract Mid Points");
            (extractMidPointsCommandButton.Children.ToList()[0] as Button).Command =
                ExtractSegmentMidpointsCommand;

            ApeEtoCustomButton extractVertices = new ApeEtoCustomButton("Extract Vertices");
            (extractVertices.Children.ToList()[0] as Button).Command = ExtractVerticesCommand;

            ApeEtoCustomLabelExpanded bboxModeListLabel = new ApeEtoCustomLabelExpanded("Computation Mode");
            // The list receives the BBoxComputationIndex PropertyInfo, the collection of mode
            // names and the current index.
            ApeEtoCustomValueList bboxModeList = new ApeEtoCustomValueList(this,
                this.GetType().GetProperty(nameof(BBoxComputationIndex)), EtoUIProperties.BBoxComputeModeCollection,
                BBoxComputationIndex);

            // This button reacts through MouseDown on its first child instead of through a
            // Command.
            ApeEtoCustomButton getTightBBox = new ApeEtoCustomButton("Try Get Minimal BBox");
            (getTightBBox.Children.ToList()[0]).MouseDown += GenerateMinBBox;

            actionLabels.AddRange
            (
                new List<Control>()
                {
                    makeClosedCommandButton, extractVertices, bboxModeListLabel, getTightBBox
                }
            );

            // The empty Labels fill the cells next to extractVertices and getTightBBox so that
            // every row has two entries.
            actionButtons.AddRange
            (
                new List<Control>()
                {
                    extractMidPointsCommandButton, new Label(), bboxModeList, new Label()
                }
            );


            ExpandLayout(functionsLayout, actionLabels, actionButtons);

            stackLayout.Items.Add(GetTitledBrickBorderLayout(propertiesLayout, "Properties"));
            stackLayout.Items.Add(GetTitledBrickBorderLayout(functionsLayout, "Functions"));
            // The group receives the id and object as they are when the layout is built.
            stackLayout.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return stackLayout;
        }

        /// <summary>
        /// Only assignment raises PropertyChanged; changes made inside the Polyline do not.
        /// </summary>
        public Polyline Value
        {
            get => tempValue;
            set
            {
                tempValue = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public Guid GeometryId { get; set; }

        #region UI Properties

        public string Area
        {
            get => GetArea();
        }

        /// <summary>
        /// Example: the closed unit square (0,0),(1,0),(1,1),(0,1),(0,0) has area 1 and returns
        /// "1".
        /// </summary>
        private string GetArea()
        {
            if (Value == null || Value.IsClosed == false)
            {
                return NO_AREA_MESSAGE;
            }

            // AreaMassProperties.Compute returns null when it cannot compute an area, which is
            // handled below.
            AreaMassProperties areaMassProp = AreaMassProperties.Compute(new PolylineCurve(Value));

            if (areaMassProp == null)
            {
                return NO_AREA_MESSAGE;
            }

            // The result is rounded to etoPanelRounding decimal places and formatted with the
            // current culture.
            return Math.Round(areaMassProp.Area, UIStyles.etoPanelRounding).ToString();
        }

        public IEnumerable<string> PointCoordinates
        {
            get => GetPointCoordinates();
        }

        private IEnumerable<string> GetPointCoordinates()
        {
            if (Value == null)
            {
                return Enumerable.Empty<string>();
            }

            // The query is lazy and runs again on every read. A closed square gives five strings,
            // with the first and last the same.
            return Value.Select(p => UIStringOperations.GetCoordinateString(p));
        }

        public IEnumerable<string> SegmentLengths
        {
            get => GetSegmentLengths();
        }

        private IEnumerable<string> GetSegmentLengths()
        {
            if (Value == null)
            {
                return Enumerable.Empty<string>();
            }

            // Yields Count - 1 entries. A closed square with side 2 gives four entries of "2".
            var segments = Value.GetSegments().Select(l => Math.Round(l.Length, UIStyles.etoPanelRounding).ToString());

            return segments;
        }

        public string Length
        {
            get => GetLength();
        }

        private string GetLength()
        {
            if (Value == null)
            {
                // A null polyline gives an empty string here, not NO_AREA_MESSAGE.
                return String.Empty;
            }

            return Math.Round(Value.Length, UIStyles.etoPanelRounding).ToString();
        }

        private void SelectVertexHelper(int index)
        {
            // Only the conduit's point changes; the redraw makes the change visible.
            highlighConduit.HighlightedVertex = Value[index];
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        public int SelectedVertexIndex
        {
            get => selectedVertexIndex;
            set
            {
                // Returning early on an unchanged index stops the two-way binding from going back
                // through the setter and redrawing again.
                if (value == selectedVertexIndex)
                {
                    return;
                }

                selectedVertexIndex = value;
                SelectVertexHelper(value);
                OnPropertyChanged(nameof(SelectedVertexIndex));
            }
        }

        private void SelectSegmentHelper(int index)
        {
            // SegmentAt(index) runs from point index to point index + 1.
            highlighConduit.HighlightedSegment = Value.SegmentAt(index);
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        public int SelectedSegmentIndex
        {
            get => selectedSegmentIndex;
            set
            {
                if (value == selectedSegmentIndex)
                {
                    return;
                }

                selectedSegmentIndex = value;
                SelectSegmentHelper(value);
                OnPropertyChanged(nameof(SelectedSegmentIndex));
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// An exception from action is logged and not rethrown, and the finally block still closes
        /// the undo record so the begin and end calls always pair up.
        /// </summary>
        private void WrapInUndo(RhinoDoc doc, string undoName, Action action)
        {
            var undoId = doc.BeginUndoRecord(undoName);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.Warning($"An error occured during handling of an action: {e.Message}");
            }
            finally
            {
                doc.EndUndoRecord(undoId);
            }

            RhinoApp.SetFocusToMainWindow(doc);
        }

        private void ReplaceObjectHelper(string undoName)
        {
            // Looked up by GeometryId, which is updated after each add, so later edits made through
            // this panel find the replaced object.
            var obj = RhinoDoc.ActiveDoc.Objects.FindId(GeometryId);

            if (obj == null)
            {
                Log.Error($"Failed to locate bound polyline {GeometryId}");
                return;
            }

            // The highlight is turned off because its vertex and segment still describe the shape
            // as it was before the edit.
            highlighConduit.Enabled = false;
            var doc = RhinoDoc.ActiveDoc;
            
            // The delete and the add share one undo record, so a single undo brings back the
            // previous object.
            WrapInUndo(doc, undoName, () =>
            {
                var atts = obj.Attributes;
                doc.Objects.Delete(GeometryId, true);

                var id = doc.Objects.AddPolyline(Value, atts);
                doc.Objects.Select(id);    
                GeometryId = id;
                RhinoObjID = id;
                RhinoObj = doc.Objects.FindId(id);
            });

             doc.Views.Redraw();
        }

        #region Geometry

        /// <summary>
        /// True while the last point differs from the first.
        /// </summary>
        public bool CanMakeClosed => !Value.IsClosed;

        private void MakeClosed()
        {
            // Appending the first point closes the shape: the open polyline A,B,C becomes A,B,C,A,
            // with three segments.
            Value.Add(Value[0]);

            ReplaceObjectHelper("Close polyline");
        }

        public ICommand MakeClosedCommand =>
            new RelayCommand(() => MakeClosed());

        /// <summary>
        /// Adds a copy with default attributes, outside any undo record, and leaves the panel's
        /// bound object and ids unchanged.
        /// </summary>
        private void MakeCopy()
        {
            var doc = RhinoDoc.ActiveDoc;
            doc.Objects.AddPolyline(Value);
            doc.Views.Redraw();
        }

        public ICommand CreateCopyCommand => new RelayCommand(() => MakeCopy());

        #region Functions

        private void ExtractSegmentMidpoints()
        {
            var doc = RhinoDoc.ActiveDoc;

            WrapInUndo(doc, "Extract polyline segments mid points", () =>
            {
                // For a Line, PointAt(0.5) is its midpoint, so a closed square yields four points.
                doc.Objects.AddPoints(Value.GetSegments().Select(s => s.PointAt(0.5)));
            });
            
            doc.Views.Redraw();
        }
        
        public ICommand ExtractSegmentMidpointsCommand =>
            new RelayCommand(() => ExtractSegmentMidpoints());

        #endregion
        #endregion

        #region Vertex
        private void ExtractVertices()
        {
            var doc = RhinoDoc.ActiveDoc;

            WrapInUndo(doc, "Extract polyline vertices", () =>
            {
                // Every stored point is added, so a closed polyline puts two points at its start.
                doc.Objects.AddPoints(Value);
            });
            
            doc.Views.Redraw();
        }

        public ICommand ExtractVerticesCommand => new RelayCommand(() => ExtractVertices());

        /// <summary>
        /// Count &gt; 3 keeps at least three points after the removal. For example, the closed
        /// triangle A,B,C,A has Count 4 and may still lose a point.
        /// </summary>
        public bool CanDeleteSelectedVertex =>
            Value.Count > 3 &&
            SelectedVertexIndex < Value.Count;

        public void DeleteSelectedVertex()
        {
            // The removal is made directly in Value, and ReplaceObjectHelper then writes the
            // shorter polyline back to Rhino.
            Value.RemoveAt(SelectedVertexIndex);

            ReplaceObjectHelper("Delete polyline vertex");
        }

        #endregion

        #region Segments

        /// <summary>
        /// Segments are numbered 0 to Count - 2, which is why the bound is Count - 1.
        /// </summary>
        public bool CanDeleteSelectedSegment =>
            Value.Count > 3 &&
            SelectedSegmentIndex < Value.Count - 1;

        /// <summary>
        /// Collapses the selected segment to its midpoint, so that both neighbouring segments now
        /// meet there.
        /// </summary>
        public void DeleteSelectedSegment()
        {
            bool wasClosed = Value.IsClosed;
            // Trace for P0,P1,P2,P3,P4 with segment 1: inserting midpoint M gives
            // P0,P1,M,P2,P3,P4. Removing index 1 gives P0,M,P2,P3,P4, and removing index 2 gives
            // P0,M,P3,P4.
            Point3d newPoint = Value.SegmentAt(SelectedSegmentIndex).PointAt(0.5);
            Value.Insert(SelectedSegmentIndex + 1, newPoint);
            Value.RemoveAt(SelectedSegmentIndex);
            Value.RemoveAt(SelectedSegmentIndex + 1);

            // Collapsing the first or last segment of a closed polyline moves one end only. For
            // segment 0, M,P2,P3,P0 becomes M,P2,P3,M. For the last segment, P0,P1,P2,M becomes
            // M,P1,P2,M.
            if (wasClosed && !Value.IsClosed)
            {
                if (SelectedSegmentIndex == 0)
                {
                    Value[Value.Count - 1] = Value[0];
                }
                else
                {
                    Value[0] = Value[Value.Count - 1];
                }
            }

            ReplaceObjectHelper("Delete polyline segment");
        }

        #endregion

        #endregion

        #region RhinoCommands

        private void ToggleHighlightDisplay()
        {
            // Flips the shared conduit, which affects every panel.
            highlighConduit.Enabled = !highlighConduit.Enabled;
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        public ICommand ToggleHighlightDisplayCommand => new RelayCommand(() => ToggleHighlightDisplay());
        #endregion

        #region Event Handlers

        private void GenerateMinBBox(Object o, EventArgs e)
        {
            // The undo record makes the added box removable with a single undo.
            uint undoSN = RhinoDoc.ActiveDoc.BeginUndoRecord("Try Get Minimal BBox");
            try
            {
                Box minBBox = default(Box);
                // Modes 0 to 3 differ only in the third argument passed to MinimalBBox. Any other
                // index leaves minBBox as default(Box), and that box is still added.
                switch (BBoxComputationIndex)
                {
                    case 0:
                        // RhinoObj is refreshed whenever ReplaceObjectHelper replaces the object,
                        // so this measures the current geometry.
                        minBBox = new RhiUtils.MinimalBBox(RhinoObj.Geometry as PolylineCurve, true, 5).MinimalBoundingBox;
                        break;
                    case 1:
                        minBBox = new RhiUtils.MinimalBBox(RhinoObj.Geometry as PolylineCurve, true, 2).MinimalBoundingBox;
                        break;
                    case 2:
                        minBBox = new RhiUtils.MinimalBBox(RhinoObj.Geometry as PolylineCurve, true, 1).MinimalBoundingBox;
                        break;
                    case 3:
                        minBBox = new RhiUtils.MinimalBBox(RhinoObj.Geometry as PolylineCurve, true, 0.5).MinimalBoundingBox;
                        break;
                }

                RhinoDoc.ActiveDoc.Objects.AddBox(minBBox);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                // Any exception is swallowed by the empty catch, but the undo record is still
                // closed here.
                RhinoDoc.ActiveDoc.EndUndoRecord(undoSN);
            }

            RhinoApp.SetFocusToMainWindow();
        }

        // When the delete vertex/segment context menu item is clicked
        private void DeleteVertex_Click(object sender, EventArgs e)
        {
            DeleteSelectedVertex();
        }

        private void DeleteSegment_Click(object sender, EventArgs e)
        {
            DeleteSelectedSegment();
        }

        // When the toggle conduit checkbox is clicked
        private void HighlightConduitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Flips the conduit's current state instead of reading the checkbox's Checked value.
            highlighConduit.Enabled = !highlighConduit.Enabled;
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        #endregion
    }
}
