/*
 * Shows a list of Rhino curves in an Eto panel in one of two modes: a picker tied to a
 * CurvePickerBinder taken from an adapter, or a quick-edit panel for one document object found by
 * id. Both modes build their display strings from the first curve in Value, and both react to a
 * "Value" property change. The picker copies Value into the binder and refreshes definitions
 * through ApeDefinitionTable.Modify, while quick edit replaces the document object inside an undo
 * record. The coordinate setters move one end of the first curve and then reassign Value, which
 * reaches that same handler. Tool buttons add point objects at the curve's start, end, middle or
 * division parameters.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System;

namespace Soltavex.Ape.UI

{
    /// <summary>
    /// Curve Owl and Brick.
    /// </summary>
    public class EtoCurveBrick : EtoBrickBase<List<Curve>>
    {
        // Vanilla Properties
        public string Length
        {
            get { return tempLength; }
            set { tempLength = value; OnPropertyChanged("Length"); }
        }
        string tempLength;
        public int DivisionCountNumber { get; set; }

        /// <summary>
        /// The starting count is read once from the shared singleton, and the DivisionNumber setter
        /// writes every change back to it, so the last count used carries over to bricks built
        /// afterwards.
        /// </summary>
        private int tempDivisionNumber { get; set; } = RhiObjVMSingleton.GetInstance().vanillaCurve_DivisionPts;
        public string Status
        {
            get { return tempStatus; }
            set { tempStatus = value; OnPropertyChanged("Status"); }
        }
        string tempStatus;
        public string IsPlanar
        {
            get { return tempIsPlanar; }
            set { tempIsPlanar = value; OnPropertyChanged("IsPlanar"); }
        }
        string tempIsPlanar;
        public string Degree
        {
            get { return tempDegree; }
            set { tempDegree = value; OnPropertyChanged("Degree"); }
        }
        string tempDegree;
        public string Area
        {
            get { return tempArea; }
            set { tempArea = value; OnPropertyChanged("Area"); }
        }
        string tempArea;
        public string StartCoord
        {
            get { return tempStartCoord; }
            set
            {
                // The equality check stops a bound text box that writes back the same string from
                // raising a repeat notification and a repeat curve edit.
                if (tempStartCoord != value)
                {
                    tempStartCoord = value;
                    OnPropertyChanged("StartCoord");
                    // UpdateStartCoordinate reassigns Value, so a changed string ends up in the
                    // "Value" handler that the constructor attached.
                    UpdateStartCoordinate(tempStartCoord);
                }
            }
        }
        string tempStartCoord;

        public Point3d crvStart
        {
            get { return tempStart; }
            set
            {
                // Unlike StartCoord, this setter has no equality guard, so every assignment moves
                // the curve start and reassigns Value.
                tempStart = value;
                OnPropertyChanged("crvStart");
                UpdateCurveStart(tempStart);
            }
        }
        Point3d tempStart;
        public Point3d crvEnd
        {
            get { return tempEnd; }
            set
            {
                tempEnd = value;
                OnPropertyChanged("crvEnd");
                UpdateCurveEnd(tempEnd);
            }
        }

        Point3d tempEnd;
        public string EndCoord
        {
            get { return tempEndCoord; }
            set
            {
                if (tempEndCoord != value)
                {
                    tempEndCoord = value;
                    OnPropertyChanged("EndCoord");
                    UpdateEndCoordinate(tempEndCoord);
                }
            }
        }
        string tempEndCoord;

        /// <summary>
        /// Bound to the "Number of Divisions" box in the quick-edit layout and read by
        /// AddDivisionPoints, where a value of 0 adds nothing.
        /// </summary>
        public int DivisionNumber
        {
            get { return tempDivisionNumber; }
            set
            {
                if (tempDivisionNumber != value)
                {
                    tempDivisionNumber = value;
                    OnPropertyChanged("DivisionNumber");
                    RhiObjVMSingleton.GetInstance().vanillaCurve_DivisionPts = value;
                }
            }
        }

        // Handler Getter
        public CurvePickerBinder Binder
        {
            // Returns null when BinderIndex is not below the binder count, and also when Adapter
            // or ControlBinders is null, because the lifted comparison against a null count is
            // false. Otherwise it returns the binder at that index cast to CurvePickerBinder,
            // which is null if that binder is of another type.
            get { return !(BinderIndex < this.Adapter?.ControlBinders?.Count) ? null! : this.Adapter?.ControlBinders[BinderIndex] as CurvePickerBinder; }
        }

        // Shared Props
        private List<PropertyInfo> sharedProperties { get; } = new List<PropertyInfo>
        {
            typeof(EtoCurveBrick).GetProperty("StartCoord")!,
            typeof(EtoCurveBrick).GetProperty("EndCoord")!,
            typeof(EtoCurveBrick).GetProperty("Length")!,
            typeof(EtoCurveBrick).GetProperty("Degree")!,
            typeof(EtoCurveBrick).GetProperty("Area")!,
            typeof(EtoCurveBrick).GetProperty("Status")!,
            typeof(EtoCurveBrick).GetProperty("IsPlanar")!,
        };
        /// <summary>
        /// Matched by position with sharedPropertyNames and with the value list built in
        /// GetQuickEditLayout, so all three lists must keep the same seven-entry order.
        /// </summary>
        private List<string> sharedPropertyLabelNames { get; } = new List<string>
        {
            PromptMessages.etoPropLineStart,
            PromptMessages.etoPropLineEnd,
            PromptMessages.etoPropCurveLength,
            PromptMessages.etoPropCurveDegree,
            PromptMessages.etoPropSurfaceArea,
            PromptMessages.etoPropCurveStatus,
            PromptMessages.etoPropCurveIsPlanar
        };
        private List<string> sharedPropertyNames { get; } = new List<string>
        {
            "StartCoord",
            "EndCoord",
            "Length",
            "Degree",
            "Area",
            "Status",
            "IsPlanar"

        };
        // Constructor
        public EtoCurveBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            // Adapter and BinderIndex are set first because Binder, which SetProperties and
            // SetHeader read, is derived from them.
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickCurve);
            // SetProperties indexes Binder.Value[0], so the binder must hold at least one curve
            // when the brick is built.
            this.SetProperties();
            SetHeader(this, Binder, GetObjectClick);
            // A single-pick binder gets the property table. A multi-pick binder replaces
            // HeaderButton with a new button whose first child runs MultiSelect on mouse down, and
            // it gets the list layout.
            if (!Binder.PickMultiple)
            {
                this.Content = GetBrickBorderLayout(GetLayout());
            }
            else 
            {
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickCurves);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                this.Content = GetBrickBorderLayout(GetListLayout(this));
            }
            // In picker mode each Value change writes the value and expansion state back to the
            // binder, updates the definition table through the adapter's UpdateAllInstances
            // callback, and redraws the active views. The cast throws if the adapter is not an
            // IRhinoUIAdapter.
            PropertyChanged += delegate (object? o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = this.Value;
                    Binder.Expanded = IsBrickExpanded;
                    IRhinoUIAdapter rhinoAdapter = (IRhinoUIAdapter)this.Adapter;
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }
        // Handler Methods
        private void MultiSelect(object sender, MouseEventArgs e)
        {
            var objRefs = GeometryOps.GHGetMultipleObjects(ObjectType.Curve);
            List<Curve> curves = new List<Curve>();
            // A null or empty selection leaves Value unchanged and only prints a message.
            if (objRefs != null && objRefs.Count > 0)
            {
                foreach (ObjRef obj in objRefs)
                {
                    // Only curves with IsValid true are kept, so a selection made up entirely of
                    // invalid curves sets Value to an empty list.
                    if (obj.Curve().IsValid)
                    {
                        curves.Add(obj.Curve());
                    }
                }
                // Setting Value fires the constructor's handler, so the binder receives the new
                // list before the list display strings are rebuilt.
                this.Value = curves;
                this.ListDataStore = UIStringOperations.GetCurveListStrings(curves);
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }
        /// <summary>
        /// Quick Edit Constructor
        /// </summary>
        /// <param name="curves">Curves of the document object.</param>
        /// <param name="ID">Id of the document object.</param>
        public EtoCurveBrick(List<Curve> curves, Guid ID)
        {
            this.currentValue = curves;
            this.RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // The backing fields are written directly to bypass the StartCoord and EndCoord
            // setters, which would otherwise edit the curve while the brick is still being set up.
            this.tempStartCoord = UIStringOperations.GetCoordinateString(Value[0].PointAtStart);
            this.tempEndCoord = UIStringOperations.GetCoordinateString(Value[0].PointAtEnd);
            this.tempLength = Math.Round(Value[0].GetLength(), UIStyles.etoPanelRounding).ToString();
            this.tempDegree = Value[0].Degree.ToString();
            this.tempIsPlanar = Value[0].IsPlanar().ToString();
            // Area is computed only for closed curves, and a null result from
            // AreaMassProperties.Compute becomes 0. For example, a closed circle of radius 1 has
            // an area of 3.14159…, which shows as "3.14" if etoPanelRounding is 2. Open curves
            // show "0".
            if (Value[0].IsClosed)
            {
                this.tempStatus = PromptMessages.etoProp_StatusClosed;
                this.tempArea = Math.Round(AreaMassProperties.Compute(Value[0])?.Area ?? 0, UIStyles.etoPanelRounding).ToString();
            }
            else
            {
                this.tempStatus = PromptMessages.etoProp_StatusNotClosed;
                this.tempArea = "0";
            }
            this.tempIsPlanar = Value[0].IsPlanar().ToString();
            this.Content = GetQuickEditLayout();
            // This handler is attached only after the fields are filled, so building the brick
            // never replaces the document object.
            PropertyChanged += delegate (object? o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    // Each Value change deletes the document object and adds Value[0] as a new
                    // curve inside one undo record, so a single undo restores the old object.
                    // Exceptions are swallowed, but the finally block still closes the record,
                    // returns focus to the main window and redraws.
                    uint undoRecordSn = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Curve Object");
                    try
                    {
                        // The attributes are fetched before Delete so they can be passed to
                        // AddCurve for the replacement object.
                        var rhObjAttr = GetRhinoObjectAttributes(RhinoObjID);
                        RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                        var newID = RhinoDoc.ActiveDoc.Objects.AddCurve(Value[0], rhObjAttr);
                        // The new object gets a new id, so RhinoObjID is moved to it and the next
                        // edit deletes the current object.
                        RhinoObjID = newID;
                        RhinoDoc.ActiveDoc.Objects.Select(newID, true);

                    }
                    catch
                    {

                    }
                    finally
                    {
                        RhinoDoc.ActiveDoc.EndUndoRecord(undoRecordSn);
                        RhinoApp.SetFocusToMainWindow();
                        RhinoDoc.ActiveDoc.Views.Redraw();
                    }

                }
            };
            base.ApplyBrickStyles(this);
        }
        /// <summary>
        /// Sets the properties and values to the ones in the Binder.
        /// </summary>
        public void SetProperties()
        {
            // Only Value[0] feeds the summary strings; the other curves of a multi-pick binder
            // appear only through ListDataStore. Status here uses the literals "Closed" and "Not
            // Closed", and the start and end coordinates and the area are not filled.
            this.currentValue = Binder.Value;
            this.tempLength = Math.Round(Binder.Value[0].GetLength(), UIStyles.etoPanelRounding).ToString();
            if (Binder.Value[0].IsClosed)
            {
                this.tempStatus = "Closed";
            }
            if (!Binder.Value[0].IsClosed)
            {
                tempStatus = "Not Closed";
            }
            this.tempIsPlanar = Binder.Value[0].IsPlanar().ToString();
            this.tempDegree = Binder.Value[0].Degree.ToString();
            this.ListDataStore = UIStringOperations.GetCurveListStrings(Binder.Value);
            this.IsBrickExpanded = Binder.Expanded;
        }
        // Layouts
        /// <summary>
        /// Builds the brick layout used by its parent component.
        /// </summary>
        /// <returns>Returns a Eto Layout to be used by its parent component.</returns>
        private Control GetLayout()
        {
            // Rows are sized from the type's public property count plus two, which leaves room for
            // the header row and the four property rows.
            TableLayout masterLayout = new TableLayout(2, typeof(EtoCurveBrick).GetProperties().Length + 2);
            InitializeBrickLayout(masterLayout, Expander, HeaderButton);
            // Component Layout
            List<string> shortPropNames = new List<string>
            {
                PromptMessages.etoPropCurveLength,
                PromptMessages.etoPropCurveDegree,
                PromptMessages.etoPropCurveStatus,
                PromptMessages.etoPropCurveIsPlanar,
            };
            List<string> longPropNames = new List<string>
            {
                "Length",
                "Degree",
                "Status",
                "IsPlanar",
            };
            List<string> propValues = new List<string>
            {
                Length,
                Degree,
                Status,
                IsPlanar,
            };
            // The three lists are matched by index: the label text, the current value string and
            // the property name used for binding.
            GetBrickLayoutDisplayComponentLists(this, shortPropNames, propValues, longPropNames, out List<Control> labels, out List<Control> inputs);
            ExpandCollapseLayout(IsBrickExpanded, masterLayout, labels, inputs);
            // When the expander's value changes, ExpandCollapseLayout runs again with the new
            // state on the same label and input controls built here.
            Expander.PropertyChanged += delegate (object? o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    ExpandCollapseLayout(Expander.Value, masterLayout, labels, inputs);
                }
            };
            return masterLayout;
        }
        /// <summary>
        /// Builds the quick edit layout for a curve in the document.
        /// </summary>
        /// <returns></returns>
        private Control GetQuickEditLayout()
        {
            StackLayout layout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            TableLayout masterLayout = new TableLayout(2, this.sharedPropertyLabelNames.Count + 1);
            masterLayout.SetColumnScale(0, true);
            masterLayout.SetColumnScale(1, true);
            // The order must match sharedPropertyLabelNames and sharedPropertyNames. The getters
            // are read here, so these strings are the values at the time the layout is built.
            List<string> propValues = new List<string> { StartCoord, EndCoord, Length, Degree, Area, Status, IsPlanar };
            GetBrickLayoutDisplayComponentLists(this, this.sharedPropertyLabelNames, propValues, this.sharedPropertyNames, out List<Control> labels, out List<Control> inputs);
            ExpandLayout(masterLayout, labels, inputs, 0);
            TableLayout toolsLayout = new TableLayout(2, 12);
            toolsLayout.SetColumnScale(0, true);
            toolsLayout.SetColumnScale(1, true);
            List<Control> labelControls = new List<Control>();
            List<Control> inputControls = new List<Control>();
            // DivisionNumber is found by its name through reflection, so renaming the property
            // without changing this string breaks the binding.
            AddNumericTextBoxes(labelControls, inputControls, this, new List<string> { "Number of Divisions" },
                new List<PropertyInfo> { this.GetType().GetProperty("DivisionNumber")! }, false);
            ApeEtoCustomButton btnDivisionPts = new ApeEtoCustomButton("Add Division Pts");
            btnDivisionPts.Children.ToList()[0].MouseDown += delegate (object? o, MouseEventArgs e)
            {
                // WrapInUndo groups every point added by one click into a single undo step.
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Division Pts", () =>
                {
                    AddDivisionPoints();
                });
            };
            ApeEtoCustomButton btnAddStartPoint = new ApeEtoCustomButton("Add Start Pt");
            btnAddStartPoint.Children.ToList()[0].MouseDown += this.AddStartPoint;
            ApeEtoCustomButton btnAddEndPoint = new ApeEtoCustomButton("Add End Pt");
            btnAddEndPoint.Children.ToList()[0].MouseDown += this.AddEndPoint;
            ApeEtoCustomButton btnMidPoint = new ApeEtoCustomButton("Add Mid Pt");
            btnMidPoint.Children.ToList()[0].MouseDown += this.AddMidPoint;
            // The mid and division buttons go into the first list, after the divisions label, and
            // the start and end buttons go into the second list, after the numeric box.
            labelControls.AddRange(new List<Control> { btnMidPoint, btnDivisionPts });
            inputControls.AddRange(new List<Control> { btnAddStartPoint, btnAddEndPoint });
            ExpandLayout(toolsLayout, labelControls, inputControls, 0);



            layout.Items.Add(GetTitledBrickBorderLayout(masterLayout, "Properties"));
            layout.Items.Add(GetTitledBrickBorderLayout(toolsLayout, "Functions"));
            layout.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));
            return layout;
        }
        // Event Methods
        /// <summary>
        /// Prompts the user to select a curve and updates the value.
        /// </summary>
        private void GetObjectClick(object sender, EventArgs e)
        {
            // A failed pick leaves Value untouched. A successful one replaces the whole list with
            // that single curve, which fires the Value handler.
            ObjRef obj = GeometryOps.GetGenericObject(ObjectType.Curve);
            if (obj != null)
            {
                Value = new List<Curve> { obj.Curve() };
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }
        // Control Refresh Methods
        private void UpdateStartCoordinate(string coordinate)
        {
            try
            {
                 // The local refers to the curve object already held in Value, so SetStartPoint
                 // edits that curve before Value is reassigned.
                 Curve _crv = Value[0];
                // If parsing yields no point, indexing [0] throws and the empty catch leaves the
                // curve and Value as they were.
                Point3d _start = GeometryOps.stringToPts(new List<string> { coordinate })[0];
                if (_crv.SetStartPoint(_start))
                {
                    _crv.SetStartPoint(_start);
                }
                // Reassigning Value with a new list passes the edited curve to whichever "Value"
                // handler the constructor attached.
                Value = new List<Curve> { _crv };
            }
            catch
            {

            }
            
        }
        private void UpdateEndCoordinate(string coordinate)
        {
            try
            {
                Curve _crv = Value[0];
                Point3d _end = GeometryOps.stringToPts(new List<string> { coordinate })[0];
                if (_crv.SetEndPoint(_end))
                {
                    _crv.SetEndPoint(_end);
                }
                Value = new List<Curve> { _crv };
            }
            catch
            {

            }
            
        }
        /// <summary>
        /// Same steps as UpdateStartCoordinate but takes a Point3d directly, so no string parsing
        /// is involved.
        /// </summary>
        private void UpdateCurveStart(Point3d point)
        {
            try
            {
                Curve _crv = Value[0];
                if (_crv.SetStartPoint(point))
                {
                    _crv.SetStartPoint(point);
                }
                Value = new List<Curve> { _crv };
            }
            catch
            {

            }            
        }
        private void UpdateCurveEnd(Point3d point)
        {
            try
            {
                Curve _crv = Value[0];
                if (_crv.SetEndPoint(point))
                {
                    _crv.SetEndPoint(point);
                }
                Value = new List<Curve> { _crv };
            }
            catch
            {

            }
        }
        /// <summary>
        /// Adds a free point object at the curve start that is not linked to the curve. The redraw
        /// runs after the undo wrapper, and any exception is swallowed.
        /// </summary>
        private void AddStartPoint(object o, EventArgs e)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add Start Pt", () =>
                {
                    doc.Objects.AddPoint(Value[0].PointAtStart);
                });
                doc.Views.Redraw();
            }
            catch
            {

            }
        }
        private void AddEndPoint(object o, EventArgs e)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add Start Pt", () =>
                {
                    doc.Objects.AddPoint(Value[0].PointAtEnd);
                });
                doc.Views.Redraw();
            }
            catch
            {

            }
        }
        private void AddMidPoint(object o, EventArgs e)
        {
            try
            {
                var doc = RhinoDoc.ActiveDoc;
                WrapInUndo(doc, "Add Start Pt", () =>
                {
                    // PointAtNormalizedLength(0.5) measures by arc length, not by parameter; for a
                    // curve 10 units long it gives the point 5 units along.
                    doc.Objects.AddPoint(Value[0].PointAtNormalizedLength(0.5));
                });
                doc.Views.Redraw();
            }
            catch
            {

            }
        }
        private void AddDivisionPoints()
        {
            try
            {
                // With includeEnds true, DivideByCount returns n+1 parameters on an open curve (n
                // = 4 gives 5 points) and n on a closed one. A null result makes the list
                // constructor throw, and the catch then adds nothing.
                if (DivisionNumber != 0)
                {
                    var divisionCrvPtsCount = new List<double>(Value[0].DivideByCount(DivisionNumber, true));
                    foreach (double t in divisionCrvPtsCount)
                    {
                        RhinoDoc.ActiveDoc.Objects.AddPoint(Value[0].PointAt(t));
                    }
                    RhinoDoc.ActiveDoc.Views.Redraw();                    
                }
            }
            catch
            {

            }            
        }
        /// <summary>
        /// Looks up the object by id and uses its geometry as one curve. Geometry that is not a
        /// curve gives a null entry, and an unknown id throws.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            Curve curve = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Curve;
            Value = new List<Curve> { curve };
        }
    }
}
