/*
 * Provides an Eto panel that edits a line parameter, either one line or a list of lines, held by a
 * binder, and a quick-edit panel for a line object already in the Rhino document. In the binder
 * constructor, SetProperties copies the bound lines into the backing fields, the layout is built
 * from those fields, and each later change of Value is written back to the binder, pushed through
 * the definition table and read back into the fields. The Start and End setters and the two
 * coordinate-string setters rebuild the first line and assign Value, unless SuspendUpdate is set.
 * In the quick-edit constructor, a change of Value replaces the document object inside an undo
 * record, and the function buttons add point objects or extend the line. The division count,
 * extension length and extension mode are kept in the shared view-model singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Soltavex.Ape.Core;

namespace Soltavex.Ape.UI
{
    public class EtoLineBrick : EtoBrickBase<List<Line>>
    {
        /// <summary>
        /// These three settings start from the shared singleton and their setters write back to it,
        /// so a new brick opens with the values last set in any brick.
        /// </summary>
        private int _divisionNumber { get; set; } = RhiObjVMSingleton.GetInstance().vanillaLine_DivisionPts;
        private double _extensionLength { get; set; } = RhiObjVMSingleton.GetInstance().vanillaLine_ExtensionLength;
        private int _extensionMode { get; set; } = RhiObjVMSingleton.GetInstance().vanillaLine_ExtensionIndex;
        
        /// <summary>
        /// These cached endpoints of the first line are used by the Update methods to build the old
        /// line, so the endpoint that is not being edited keeps its value.
        /// </summary>
        private Point3d _start;
        private Point3d _end;
        private string _startCoordinate;
        private string _endCoordinate;
        private string _length;
        /// <summary>
        /// Tells GetPoint which endpoint a picked point replaces; each pick button sets it just
        /// before the pick starts.
        /// </summary>
        private bool _pickingEnd;
        /// <summary>
        /// Reflection handles for the two coordinate properties, handed to AddCoordinateTextBoxes.
        /// Their order, start then end, must match the label and value lists passed with them so
        /// that each text box binds to the right property.
        /// </summary>
        private List<System.Reflection.PropertyInfo> sharedProperties { get; } = new List<System.Reflection.PropertyInfo>
            {
                typeof(EtoLineBrick).GetProperty("StartCoordinate"),
                typeof(EtoLineBrick).GetProperty("EndCoordinate")
            };

        public Point3d Start
        {
            get { return this._start; }
            // The change is announced before the line is rebuilt. With SuspendUpdate set, only the
            // field and the notification change and Value is left as it is.
            set
            {
                _start = value;
                OnPropertyChanged(nameof(Start));
                if (!SuspendUpdate)
                    UpdateLineStart(_start);
            }
        }
        public Point3d End
        {
            get { return this._end; }
            set
            {
                _end = value;
                OnPropertyChanged(nameof(End));
                if (!SuspendUpdate)
                    UpdateLineEnd(_end);
            }
        }
        public string StartCoordinate
        {
            get { return this._startCoordinate; }
            set
            {
                // The equality check stops a text box that writes back an unchanged string from
                // rebuilding the line and reassigning Value.
                if (_startCoordinate != value)
                {
                    _startCoordinate = value;
                    OnPropertyChanged(nameof(StartCoordinate));
                    if (!SuspendUpdate)
                        UpdateStartCoordinate(value);
                }
            }
        }
        public string EndCoordinate
        {
            get { return this._endCoordinate; }
            set
            {
                if (_endCoordinate != value)
                {
                    _endCoordinate = value;
                    OnPropertyChanged(nameof(EndCoordinate));
                    if (!SuspendUpdate)
                        UpdateEndCoordinate(value);
                }
            }
        }
        /// <summary>
        /// Length is for display only. Its setter does not alter the line, and its value is always
        /// recomputed from the first line, rounded to UIStyles.etoPanelRounding places.
        /// </summary>
        public string Length
        {
            get { return this._length; }
            set
            {
                _length = value;
                OnPropertyChanged(nameof(Length));
            }
        }
        /// <summary>
        /// Unlike the coordinate properties, these three setters never touch Value. They only store
        /// settings for the quick-edit functions and persist them in the singleton.
        /// </summary>
        public int DivisionNumber
        {
            get => this._divisionNumber;
            set
            {
                if (_divisionNumber != value)
                {
                    _divisionNumber = value;
                    OnPropertyChanged(nameof(DivisionNumber));
                    RhiObjVMSingleton.GetInstance().vanillaLine_DivisionPts = value;
                }
            }
        }
        public double ExtensionLength
        {
            get => this._extensionLength;
            set
            {
                if (_extensionLength != value)
                {
                    _extensionLength = value;
                    OnPropertyChanged(nameof(ExtensionLength));
                    RhiObjVMSingleton.GetInstance().vanillaLine_ExtensionLength = value;
                }
            }
        }
        public int ExtensionMode
        {
            get => this._extensionMode;
            set
            {
                if (_extensionMode != value)
                {
                    _extensionMode = value;
                    OnPropertyChanged(nameof(ExtensionMode));
                    RhiObjVMSingleton.GetInstance().vanillaLine_ExtensionIndex = value;
                }
            }
        }
        /// <summary>
        /// Looks up this brick's binder in the adapter by index. It is null when the adapter or its
        /// binder list is null, when the index is past the end of the list, or when the entry there
        /// is not a LinePickerBinder.
        /// </summary>
        public LinePickerBinder Binder => BinderIndex < Adapter?.ControlBinders?.Count ? Adapter?.ControlBinders[BinderIndex] as LinePickerBinder : null;
        /// <summary>
        /// Adapter and BinderIndex must be set first, because Binder reads both and SetProperties
        /// and SetHeader both go through Binder.
        /// </summary>
        public EtoLineBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickLine);

            // The fields are filled before any layout is built, because GetLayout copies Length,
            // StartCoordinate and EndCoordinate into its controls.
            SetProperties();
            SetHeader(this, this.Binder, this.GetObjectClick);

            // A single-line binder gets the coordinate layout. A binder that picks several lines
            // gets a new header button that starts a multi-selection, and its lines are shown as a
            // list.
            if (!Binder.PickMultiple)
            {
                this.Content = GetBrickBorderLayout(GetLayout());
            }
            else
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickLines);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // On every Value change, the lines and the expanded state are written to the binder,
            // the definition table is modified so that all instances update, the fields are read
            // back from the binder and the views are redrawn. The cast requires the adapter to
            // implement IRhinoUIAdapter; if it does not, the cast throws.
            this.PropertyChanged += (o, e) => { if (e.PropertyName == "Value") { this.Binder.Value = Value; Binder.Expanded = IsBrickExpanded; IRhinoUIAdapter rhinoAdapter = (IRhinoUIAdapter)Adapter; ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true); RefreshProperties(); RhinoDoc.ActiveDoc.Views.Redraw(); } return; };
        }

        /// <summary>
        /// Invalid lines are dropped from the selection. The list text is then rebuilt from the
        /// same filtered list, so it always matches Value.
        /// </summary>
        private void MultiSelect(object sender, MouseEventArgs e)
        {
            List<Line> lines = GeometryOps.GHGetLineList();
            List<Line> newLines = new List<Line>();

            // A selection of at least one line is accepted here; none is reported as no
            // selection.
            if( lines != null && lines.Count > 0)
            {
                foreach (var line in lines)
                {
                    if (line.IsValid)
                    {
                        newLines.Add(line);
                    }
                }

                // Assigning Value runs the constructor's change handler, which pushes the list to
                // the binder.
                this.Value = newLines;
                this.ListDataStore = UIStringOperations.GetLineListStrings(newLines);
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        /// <summary>
        /// Quick-edit constructor. It has no adapter or binder; the edited object is found by ID in
        /// the active document.
        /// </summary>
        public EtoLineBrick(List<Line> lines, Guid ID)
        {
            //Simulate a Rhino instance of this line to edit its parameters.
            SuspendUpdate = true;
            // Only the first line of the list is shown and edited; its endpoints seed both the
            // cached points and the coordinate strings.
            this.currentValue = lines;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            _startCoordinate = UIStringOperations.GetCoordinateString(Value[0].From);
            _endCoordinate = UIStringOperations.GetCoordinateString(Value[0].To);
            _start = Value[0].From;
            _end = Value[0].To;
            _length = Math.Round(Value[0].Length, UIStyles.etoPanelRounding).ToString();
            SuspendUpdate = false;
            this.Content = GetQuickEditLayout();
            // Here a Value change rewrites the document object rather than a binder. The cached
            // endpoints are updated, and a valid first line replaces the object with RhinoObjID as
            // one undo record. Exceptions from the replacement are ignored, but the finally block
            // still closes the record, returns focus to the main window and redraws.
            PropertyChanged += (o, e) => { if (e.PropertyName == "Value")
                {
                    _start = Value[0].From;
                    _end = Value[0].To;
                    if (Value[0].IsValid)
                    {
                        uint sn = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Line Object");
                        try
                        {
                            EtoBrickBase<List<Line>>.RhinoObjectReplacer.ReplaceRhinoObject(RhinoDoc.ActiveDoc, RhinoObjID, new LineCurve(Value[0]));
                        }
                        catch { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(sn);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else
                    {
                        RhinoApp.WriteLine("Entered invalid value.");
                    }
                } return; };
            ApplyBrickStyles(this);
        }

        /// <summary>
        /// Copies the binder's value into the backing fields without going through the setters, so
        /// no line is rebuilt and Value does not change. The first line supplies the points,
        /// strings and length, while the list text covers every line. Binder.Value must hold at
        /// least one line, because index 0 is read.
        /// </summary>
        public void SetProperties()
        {
            currentValue = Binder.Value;
            _start = Binder.Value[0].From;
            _end = Binder.Value[0].To;
            _startCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0].From);
            _endCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0].To);
            _length = Math.Round(Binder.Value[0].Length, UIStyles.etoPanelRounding).ToString();
            ListDataStore = UIStringOperations.GetLineListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        private Control GetLayout()
        {
            // The table has two columns, and its row count is the number of public properties on
            // this type plus two.
            int i = typeof(EtoLineBrick).GetProperties().Length;
            TableLayout brickLayout = new TableLayout(2, i + 2);
            InitializeBrickLayout(brickLayout, this.Expander, this.HeaderButton);

            // Builds the label and input lists with one row for Length, bound by property name.
            // The coordinate rows and the pick buttons are appended to the same lists afterwards,
            // so the rows run length, start, end, then the buttons.
            GetBrickLayoutDisplayComponentLists(this,
                                                new List<string>()
                                                {
                                                    PromptMessages.etoPropLineLength
                                                },
                                                new List<string>()
                                                {
                                                    this.Length
                                                },
                                                new List<string>()
                                                {
                                                    nameof(EtoLineBrick.Length)
                                                },
                                                out List<Control> labels,
                                                out List<Control> inputs);

            // The binder's ReadOnly flag is passed on, so a read-only binder disables typing
            // coordinates but not the pick buttons added below.
            AddCoordinateTextBoxes(labels, inputs, this,
            new List<string>()
            {
                PromptMessages.etoPropLineStart,
                PromptMessages.etoPropLineEnd
            },
            new List<string>()
            {
                this.StartCoordinate,
                this.EndCoordinate
            },
            sharedProperties,
            Binder.ReadOnly);

            var StartPointButton = new ApeEtoCustomButton(PromptMessages.etoPropLineStart);
            // Each pick button first sets which end to replace, then offers that end's current
            // point as the default for the pick.
            StartPointButton.Children.ToList()[0].MouseDown += (o, e) => { _pickingEnd = false; GetPoint(o, e, new Point3d(Start)); };
            var EndPointButton = new ApeEtoCustomButton(PromptMessages.etoPropLineEnd);
            EndPointButton.Children.ToList()[0].MouseDown += (o, e) => { _pickingEnd = true; GetPoint(o, e, new Point3d(End)); };

            // The start button goes in the label column and the end button in the input column, so
            // the two buttons share one row.
            labels.Add(StartPointButton);
            inputs.Add(EndPointButton);

            // The rows are laid out once for the stored expanded state and again each time the
            // expander's Value changes. The handler captures these same lists, so later edits to
            // them show up on the next toggle.
            this.ExpandCollapseLayout(this.IsBrickExpanded,
                                      brickLayout,
                                      labels,
                                      inputs);
            this.Expander.PropertyChanged += (o, e) => { if (e.PropertyName == "Value") this.ExpandCollapseLayout(this.Expander.Value, brickLayout, labels, inputs); return; };

            return brickLayout;
        }

        /// <summary>
        /// Reads the backing fields again from the binder after a Value change. The fields are
        /// written directly, so no change notifications are raised and no setter logic runs.
        /// </summary>
        public void RefreshProperties()
        {
            {
                SuspendUpdate = true;
                _startCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0].From);
                _endCoordinate = UIStringOperations.GetCoordinateString(Binder.Value[0].To);
                _length = Math.Round(Binder.Value[0].Length, UIStyles.etoPanelRounding).ToString();
                _start = Binder.Value[0].From;
                _end = Binder.Value[0].To;
                SuspendUpdate = false;
            }
        }

        /// <summary>
        /// Builds three titled groups: Properties, with the length and two coordinate boxes that
        /// are always editable here; Functions, with the division, point and extension controls;
        /// and Transform, for the object itself.
        /// </summary>
        private Control GetQuickEditLayout()
        {
            StackLayout layout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            };

            // Both columns are set to scale so that labels and inputs share the width evenly.
            var ctl = new TableLayout(2, this.GetType().GetProperties().Length + 1);

            ctl.SetColumnScale(0, true); ctl.SetColumnScale(1, true);

            GetBrickLayoutDisplayComponentLists(this, new List<string>() { PromptMessages.etoPropLineLength, }, new List<string>() { this.Length }, new List<string>() { nameof(EtoLineBrick.Length) }, out List<Control> ctc1_1, out List<Control> ctc2_1);
            AddCoordinateTextBoxes(ctc1_1, ctc2_1, this, new List<string>() { PromptMessages.etoPropLineStart, PromptMessages.etoPropLineEnd }, new List<string>() { this.StartCoordinate, this.EndCoordinate }, sharedProperties, false);

            ExpandLayout(ctl, ctc1_1, ctc2_1);


            TableLayout layout2 = new TableLayout(2, this.GetType().GetProperties().Length + 1);

            layout2.SetColumnScale(0, true); layout2.SetColumnScale(1, true);

            // Controls are paired by index across the two lists: division label with count,
            // division button with mid-point button, start-point with end-point button, extension
            // label with length input, and mode drop-down with the Extend button.
            List<Control> ctc1_3obj = new List<Control>();
            List<Control> ctc2_3obj = new List<Control>();

            ApeEtoCustomLabelExpanded ctcDivisionPtsNumberLabel = new ApeEtoCustomLabelExpanded("Number of Divisions");
            ApeEtoCustomNumericTBBoundInteger ctcDivisionPtsNumberInput = new ApeEtoCustomNumericTBBoundInteger(this, this.GetType().GetProperty(nameof(DivisionNumber)));
            ApeEtoCustomButton ctcDivisionPtsNumberButton = new ApeEtoCustomButton("Add Division Pts");
            // All the division points from one click are added inside a single undo step.
            ctcDivisionPtsNumberButton.Children.ToList()[0].MouseDown += (o, e) => { WrapInUndo(RhinoDoc.ActiveDoc, "Add Division Pts", () => { AddDivisionPoints(); }); };

            var StartPointButton = new ApeEtoCustomButton("Add Start Pt");
            StartPointButton.Children.ToList()[0].MouseDown += AddStartPoint;
            var EndPointButton = new ApeEtoCustomButton("Add End Pt");
            EndPointButton.Children.ToList()[0].MouseDown += AddEndPoint;
            var MidPointButton = new ApeEtoCustomButton("Add Mid Pt");
            MidPointButton.Children.ToList()[0].MouseDown += AddMidPoint;

            // The position of each entry is the ExtensionMode index that ExtendLine switches on: 0
            // extends the start, 1 both ends and 2 the end.
            List<string> extensionModes = new List<string>()
            {
                "Start",
                "Center (Both Ends)",
                "End"
            };

            ApeEtoCustomLabelExpanded ExtensionLabel = new ApeEtoCustomLabelExpanded("Extension Location");
            ApeEtoCustomNumericTBBoundInteger ExtensionLengthInput = new ApeEtoCustomNumericTBBoundInteger(this, this.GetType().GetProperty(nameof(this.ExtensionLength)));

            ApeEtoCustomButton ExtenderButton = new ApeEtoCustomButton("Extend");
            ExtenderButton.Children.ToList()[0].MouseDown += ExtendLine;
            ApeEtoCustomValueList ExtensionDropDown = new ApeEtoCustomValueList(this, this.GetType().GetProperty(nameof(this.ExtensionMode)), extensionModes, ExtensionMode);

            ctc1_3obj.AddRange(new List<Control>()
            {
                ctcDivisionPtsNumberLabel,
                ctcDivisionPtsNumberButton,
                StartPointButton,
                ExtensionLabel,
                ExtensionDropDown
            });

            ctc2_3obj.AddRange(new List<Control>()
            {
                ctcDivisionPtsNumberInput,
                MidPointButton,
                EndPointButton,
                ExtensionLengthInput,
                ExtenderButton
            });
            ExpandLayout(layout2, ctc1_3obj, ctc2_3obj);

            layout.Items.Add(GetTitledBrickBorderLayout(ctl, "Properties"));
            layout.Items.Add(GetTitledBrickBorderLayout(layout2, "Functions"));
            layout.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));
            return layout;
        }

        /// <summary>
        /// Prompts for a line by two points and takes the first result. A valid line becomes a
        /// one-line Value, which the change handler pushes to the binder.
        /// </summary>
        private void GetObjectClick(object sender, EventArgs e)
        {
            Line l = GeometryOps.GHInputGetLine(GetLineMode.TwoPoint)[0];
            if (l.IsValid)
            {
                this.Value = new List<Line> { l };
                return;
            }
            RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }

        /// <summary>
        /// If the pick throws, isStart stays false, so the check below writes the message again and
        /// neither endpoint changes.
        /// </summary>
        private void GetPoint(object o, EventArgs e, Point3d defaultPt)
        {

            Point3d pt = new Point3d();
            bool isStart = false;
            try
            {
                pt = GeometryOps.GHInputGetPoint(defaultPt, out isStart)[0];
            }
            catch
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                pt = defaultPt;
            }

            // The picked point is assigned only when the pick reports isStart; otherwise the
            // prompt reports no selection.
            if (pt.IsValid && isStart)
            {
                // Assigning through the Start or End property runs its setter, which rebuilds the
                // line and sets Value.
                if (_pickingEnd)
                    End = pt;
                else
                    Start = pt;
                return;
            }
            RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }

        /// <summary>
        /// Parses the text into a point and builds a line from it to the current end. If the parse
        /// throws or returns no point, the exception is ignored: Value stays as it was, while the
        /// typed text remains in StartCoordinate.
        /// </summary>
        private void UpdateStartCoordinate(string coordinate)
        {
            try
            {
                Point3d startPoint = GeometryOps.stringToPts(new List<string> { coordinate })[0];
                Line oldLine = new Line(this.Start, this.End);
                Line newLine = new Line(startPoint, oldLine.To);

                this.Value = new List<Line> { newLine };
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Same as UpdateStartCoordinate, but the parsed point becomes the new end and the current
        /// start is kept.
        /// </summary>
        private void UpdateEndCoordinate(string coordinate)
        {
            try
            {
                Point3d endPoint = GeometryOps.stringToPts(new List<string> { coordinate })[0];
                Line oldLine = new Line(this.Start, this.End);
                Line newLine = new Line(oldLine.From, endPoint);

                this.Value = new List<Line> { newLine };
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// The setter has already stored the point in _start, so only the old line's To is used.
        /// For example, moving Start from (0,0,0) to (1,0,0) with End at (5,0,0) gives the line
        /// (1,0,0) to (5,0,0).
        /// </summary>
        private void UpdateLineStart(Point3d point)
        {
            try
            {

                Line oldLine = new Line(this.Start, this.End);
                Line newLine = new Line(point, oldLine.To);

                this.Value = new List<Line> { newLine };
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Mirror of UpdateLineStart: the old start is kept and the given point becomes the new
        /// end.
        /// </summary>
        private void UpdateLineEnd(Point3d point)
        {
            try
            {
                Line oldLine = new Line(this.Start, this.End);
                Line newLine = new Line(oldLine.From, point);

                this.Value = new List<Line> { newLine };
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Adds a point object at the first line's start as one undo step; any failure is ignored.
        /// </summary>
        private void AddStartPoint(object o, EventArgs e)
        {
            try
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add Start Pt", () => { doc.Objects.AddPoint(this.Value[0].From); });
                doc.Views.Redraw();
            }
            catch { }
        }

        private void AddEndPoint(object o, EventArgs e)
        {
            try
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add End Pt", () => { doc.Objects.AddPoint(this.Value[0].To); });
                doc.Views.Redraw();
            }
            catch { }
        }

        /// <summary>
        /// PointAt(0.5) is the halfway parameter of the line, so the line (0,0,0) to (4,0,0) gives
        /// a point at (2,0,0).
        /// </summary>
        private void AddMidPoint(object o, EventArgs e)
        {
            try
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add Mid Pt", () => { doc.Objects.AddPoint(this.Value[0].PointAt(0.5)); });
                doc.Views.Redraw();
            }
            catch { }
        }

        /// <summary>
        /// Divides the line's NURBS form into DivisionNumber equal segments, with both ends
        /// included. For example, a count of 4 on the line (0,0,0) to (4,0,0) adds points at x = 0,
        /// 1, 2, 3 and 4. A count of zero adds nothing, and any failure is ignored.
        /// </summary>
        private void AddDivisionPoints()
        {
            try
            {
                if (DivisionNumber != 0)
                {
                    Line value = Value[0];
                    NurbsCurve crv = value.ToNurbsCurve();
                    List<double> pParams = new List<double>(crv.DivideByCount(DivisionNumber, true));
                    foreach (double t in pParams)
                    {
                        RhinoDoc.ActiveDoc.Objects.AddPoint(crv.PointAt(t));
                    }
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the object with the given ID and sets Value to its line; a polyline curve is
        /// reduced to the line between its start and end points. If the object is neither, the
        /// failure is caught and Value is unchanged.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            try
            {
                RhinoObj.Attributes.Duplicate();
                RhinoObject tempObject = RhinoDoc.ActiveDoc.Objects.FindId(id);
                LineCurve lineCurve = tempObject.Geometry as LineCurve;

                if (lineCurve == null)
                {
                    if (tempObject.Geometry is PolylineCurve polyLine)
                        lineCurve = new LineCurve(new Line(polyLine.PointAtStart, polyLine.PointAtEnd));
                }

                this.Value = new List<Line> { lineCurve.Line };
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// The attributes are copied before the delete so that the new line keeps the old object's
        /// settings. The added line gets the ID returned by AddLine and is selected. If the line is
        /// invalid, the object is left in place and becomes the only selected object.
        /// </summary>
        private void ReplaceLine(Guid id, Line newLine)
        {
            if (newLine.IsValid)
            {

                ObjectAttributes attributes = RhinoObj.Attributes.Duplicate();
                RhinoDoc.ActiveDoc.Objects.Delete(id, true);
                Guid newG = RhinoDoc.ActiveDoc.Objects.AddLine(newLine, attributes);
                RhinoDoc.ActiveDoc.Objects.Select(newG, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }
        }

        /// <summary>
        /// Extends the first line by ExtensionLength at the end chosen by ExtensionMode, turns the
        /// result back into a straight line between its ends and passes it to ReplaceLine. For
        /// example, the line (0,0,0) to (10,0,0) with length 2 in mode 1 becomes (-2,0,0) to
        /// (12,0,0). A mode outside 0 to 2 changes nothing, and the undo record is closed in
        /// finally even if extending throws.
        /// </summary>
        private void ExtendLine(object o, MouseEventArgs e)
        {
            uint sn = RhinoDoc.ActiveDoc.BeginUndoRecord("Extend Line");
            try
            {
                Curve extendedLine;

                switch (this.ExtensionMode)
                {
                    case 0:
                        {
                            extendedLine = new LineCurve(this.Value[0]).Extend(CurveEnd.Start, this.ExtensionLength, CurveExtensionStyle.Smooth);
                            ReplaceLine(this.RhinoObjID, new Line(extendedLine.PointAtStart, extendedLine.PointAtEnd));
                            break;
                        }
                    case 1:
                        {
                            extendedLine = new LineCurve(this.Value[0]).Extend(CurveEnd.Both, this.ExtensionLength, CurveExtensionStyle.Smooth);
                            ReplaceLine(this.RhinoObjID, new Line(extendedLine.PointAtStart, extendedLine.PointAtEnd));
                            break;
                        }
                    case 2:
                        {
                            extendedLine = new LineCurve(this.Value[0]).Extend(CurveEnd.End, this.ExtensionLength, CurveExtensionStyle.Smooth);
                            ReplaceLine(this.RhinoObjID, new Line(extendedLine.PointAtStart, extendedLine.PointAtEnd));
                            break;
                        }
                }
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(sn);
                RhinoApp.SetFocusToMainWindow();
            }

        }
    }
}
