/*
 * Edits circles in two modes. Built from a UI adapter and binder index, it reads a
 * CirclePickerBinder's circles and shows centre and radius fields, or a list when several are
 * picked. Each Value change then writes back to the binder, updates the definition table,
 * refreshes the fields and redraws. Built from a circle list and a Rhino object ID, it shows a
 * quick-edit panel with radius, area, circumference, division and transform tools, and each Value
 * change replaces that document object with an arc curve inside an undo record. In both modes the
 * setters rebuild one circle and assign Value, and SuspendUpdate lets the fields be reset without
 * that rebuild.
 */
using ApeCommon.Adapters ;
using ApeCommon.Data.Tables;
using Eto.Drawing ;
using Eto.Forms ;
using Soltavex.Ape.Core.Elements;
using Soltavex.Ape.RhinoUtils ;
using Rhino ;
using Rhino.Commands ;
using Rhino.Display ;
using Rhino.DocObjects ;
using Rhino.DocObjects.Custom ;
using Rhino.DocObjects.Tables;
using Rhino.Geometry ;
using Rhino.Input ;
using Rhino.Input.Custom ;
using System ;
using System.Collections.Generic ;
using System.ComponentModel ;
using System.Linq ;
using System.Reflection ;
using System.Runtime.CompilerServices ;

namespace Soltavex.Ape.UI
{
    public class EtoCircleBrick : EtoBrickBase<List<Circle>>
    {
        private Point3d _circleOrigin;
        private string _originCoordinates;
        private double _circleRadius;
        /// <summary>
        /// Area, circumference and division count start from defaults held in RhiObjVMSingleton.
        /// Their setters write changes back there, so a later brick starts from the last entered
        /// values.
        /// </summary>
        private double _circleArea { get; set; } =
            RhiObjVMSingleton.GetInstance().vanillaCircle_Area;

        private double _circleCircumference { get; set; } =
            RhiObjVMSingleton.GetInstance().vanillaCircle_Circum;

        private int _divisionNumber { get; set; } =
            RhiObjVMSingleton.GetInstance().vanillaCurve_DivisionPts;

        /// <summary>
        /// Origin, OriginCoordinates and CircleRadius notify first. Then, unless SuspendUpdate is
        /// set, they rebuild the circle and assign Value, which triggers that mode's Value handler.
        /// </summary>
        public Point3d Origin
        {
            get { return _circleOrigin; }
            set
            {
                if (_circleOrigin != value)
                {
                    _circleOrigin = value;
                    OnPropertyChanged(nameof(Origin));
                    if (!SuspendUpdate)
                    {
                        updateCircleOrigin(_circleOrigin);
                    }
                }
            }
        }

        public string OriginCoordinates
        {
            get { return _originCoordinates; }
            set
            {
                if (_originCoordinates != value)
                {
                    _originCoordinates = value;
                    OnPropertyChanged(nameof(OriginCoordinates));
                    if (!SuspendUpdate)
                    {
                        updateCircleCoordinates(_originCoordinates);
                    }
                }
            }
        }

        public double CircleRadius
        {
            get { return _circleRadius; }
            set
            {
                if (_circleRadius != value)
                {
                    _circleRadius = value;
                    OnPropertyChanged(nameof(CircleRadius));
                    if (!SuspendUpdate)
                    {
                        updateCircleRadius(_circleRadius);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the three setters above, area and circumference ignore SuspendUpdate and always
        /// rebuild the circle after storing the value in the shared defaults.
        /// </summary>
        public double CircleArea
        {
            get { return _circleArea; }
            set
            {
                if (_circleArea != value)
                {
                    _circleArea = value;
                    OnPropertyChanged(nameof(CircleArea));
                    RhiObjVMSingleton.GetInstance().vanillaCircle_Area = value;
                    updateCircleArea(value);
                }
            }
        }

        public double CircleCircumference
        {
            get { return _circleCircumference; }
            set
            {
                if (_circleCircumference != value)
                {
                    _circleCircumference = value;
                    OnPropertyChanged(nameof(CircleCircumference));
                    RhiObjVMSingleton.GetInstance().vanillaCircle_Circum = value;
                    updateCircleCircumference(value);
                }
            }
        }

        public int DivisionNumber
        {
            get { return _divisionNumber; }
            set
            {
                if (_divisionNumber != value)
                {
                    _divisionNumber = value;
                    OnPropertyChanged(nameof(DivisionNumber));
                    // The count is only stored here; it is read when the division-point button is
                    // pressed.
                    RhiObjVMSingleton.GetInstance().vanillaCurve_DivisionPts = value;
                }
            }
        }

        private ApeCustomCurve _customCurve { get; set; }

        public ApeCustomCurve CustomCurve
        {
            get { return _customCurve; }
            set
            {
                _customCurve = value;
                // Binds Refresh one-way to the curve's NeedsRefresh, so a change there reaches
                // OnBrickPropertyChanged, which reloads the circle from the curve.
                this.Bind<bool>(nameof(Refresh), _customCurve, nameof(_customCurve.NeedsRefresh), DualBindingMode.OneWay);
            }
        }

        public CirclePickerBinder Binder
        {
            get
            {
                // When Adapter or its binder list is null, comparing with a null count yields
                // false, so Binder is null. The quick-edit constructor does not set Adapter, so
                // the update methods fall back to Value in that mode.
                return BinderIndex < Adapter?.ControlBinders?.Count
                   ? Adapter?.ControlBinders[BinderIndex] as CirclePickerBinder
                   : null;
            }
        }

        public EtoCircleBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            // SetProperties runs before SetHeader and the layouts, so currentValue, the backing
            // fields and IsBrickExpanded already hold the binder's data when the layouts read
            // them.
            HeaderButton = new ApeEtoCustomButton(PromptMessages.etoPickCircle);

            SetProperties();
            SetHeader(this, Binder, GetObjectClick);

            if (!Binder.PickMultiple)
            {
                Content = GetBrickBorderLayout(GetLayout());
            }
            else
            {
                // In multi-pick mode the header button is replaced by one whose inner control
                // opens MultiSelect, and the list layout shows the circles as strings.
                HeaderButton = new ApeEtoCustomButton(PromptMessages.etoListInput_PickCircles);
                HeaderButton.Children.ToList()[0].MouseDown += MultiSelect;
                Content = GetBrickBorderLayout(GetListLayout(this));
            }

            // Any Value change, whether from a pick or a setter, writes the circles and expanded
            // state back to the binder and records the change in the definition table. It then
            // reloads the fields through RefreshProperties, whose suspended setters do not rebuild
            // the circle again.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName is nameof(Value))
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    // The adapter must also implement IRhinoUIAdapter; otherwise this cast throws.
                    var adapter = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, adapter.UpdateAllInstances, true);
                    RefreshProperties();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }

        public EtoCircleBrick(List<Circle> circles, Guid ID)
        {
            // In quick-edit mode the fields are filled straight from the first circle, bypassing
            // the setters, so nothing is rebuilt or replaced during construction.
            currentValue = circles;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);

            _circleOrigin = Value[0].Center;
            _originCoordinates = UIStringOperations.GetCoordinateString(Value[0].Center);
            _circleRadius = Math.Round(Value[0].Radius, UIStyles.etoPanelRounding);

            // Area is taken from AreaMassProperties on the circle's NURBS form and rounded, like
            // the other fields, to UIStyles.etoPanelRounding decimal places.
            _circleArea= Math.Round(AreaMassProperties.Compute(Value[0].ToNurbsCurve())
                .Area, UIStyles.etoPanelRounding);
            _circleCircumference = Math.Round(Value[0].Circumference, UIStyles.etoPanelRounding);

            Content = GetQuickEditLayout();

            // This handler is subscribed only in this constructor, so Value changes replace the
            // Rhino object only in quick-edit mode.
            PropertyChanged += OnBrickPropertyChanged;

            ApplyBrickStyles(this);
        }

        private void MultiSelect(object sender, MouseEventArgs e)
        {
            // Only curves that are circles are kept; picking three curves of which two are circles
            // gives a Value of two circles. If nothing is picked or none are circles, Value is
            // unchanged and a message is printed.
            List<ObjRef> list = GeometryOps.GHGetMultipleObjects(ObjectType.Curve);

            if (list != null && list.Count > 0)
            {
                List<Circle> straight = new List<Circle>();

                foreach (ObjRef item in list)
                {
                    Curve curve = (Curve)item.Geometry();
                    if (curve.IsCircle())
                    {
                        curve.TryGetCircle(out Circle cir);
                        straight.Add(cir);
                    }
                }
                if (straight.Count > 0)
                {
                    Value = straight;
                    ListDataStore = UIStringOperations.GetCircleListStrings(straight);
                }
                else
                {
                    RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
            }
            else
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
        }

        public void SetProperties()
        {
            // Assigns backing fields rather than properties, so no rebuild or PropertyChanged
            // runs. Binder must be non-null and hold at least one circle, because entry 0 is read.
            currentValue = Binder.Value;
            _circleOrigin = Binder.Value[0].Center;
            _originCoordinates = UIStringOperations.GetCoordinateString(Binder.Value[0].Center);
            _circleRadius = Math.Round(Binder.Value[0].Radius, UIStyles.etoPanelRounding);

            ListDataStore = UIStringOperations.GetCircleListStrings(Binder.Value);
            IsBrickExpanded = Binder.Expanded;
        }

        private Control GetLayout()
        {
            // The row count is the number of public properties found by reflection, plus two.
            TableLayout brickLayout = new TableLayout(2, typeof(EtoCircleBrick).GetProperties().Length + 2);

            InitializeBrickLayout(brickLayout, Expander, HeaderButton);

            List<Control> labels = new List<Control>();
            List<Control> inputs = new List<Control>();

            AddCoordinateTextBoxes(labels,
                                   inputs,
                                   this,
                                   new List<string>() { PromptMessages.etoPropCircleCentroid },
                                   new List<string>() { OriginCoordinates},
                                   new List<PropertyInfo> { GetType().GetProperty("OriginCoordinates") },
                                   Binder.ReadOnly);

            AddNumericTextBoxes(labels,
                                inputs,
                                this,
                                new List<string>() { PromptMessages.etoPropCircleRadius },
                                new List<PropertyInfo> { GetType().GetProperty("CircleRadius") },
                                Binder.ReadOnly);

            ApeEtoCustomButton pickOriginButton = new ApeEtoCustomButton(PromptMessages.etoSetPoint);
            pickOriginButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                // The point is used only when flag reports success and the point is valid;
                // otherwise a message is printed and Origin keeps its value. Setting Origin
                // rebuilds the circle at the new centre.
                Point3d pt = default;
                bool flag = false;
                try
                {
                    pt = GeometryOps.GHInputGetPoint(default, out flag)[0];
                }
                catch
                {
                    RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }

                if (pt.IsValid && flag) Origin = pt;
                else RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            };

            // The empty Label keeps labels and inputs the same length.
            labels.Add(new Label());
            inputs.Add(pickOriginButton);
            ExpandCollapseLayout(IsBrickExpanded, brickLayout, labels, inputs);

            Expander.PropertyChanged += (o, e) =>
            {
                // nameof(Value) evaluates to "Value", the same name as the expander's own Value
                // property, so this reacts when the expander opens or closes.
                if (e.PropertyName is nameof(Value))
                    ExpandCollapseLayout(Expander.Value, brickLayout, labels, inputs);
            };

            return brickLayout;
        }

        private Control GetQuickEditLayout()
        {
            StackLayout stack = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            TableLayout panel1Layout = new TableLayout(2, 6);
            panel1Layout.SetColumnScale(0, true);
            panel1Layout.SetColumnScale(1, true);

            List<Control> labels = new List<Control>();
            List<Control> inputs = new List<Control>();

            AddCoordinateTextBoxes(labels,
                                   inputs,
                                   this,
                                   new List<string>() { PromptMessages.etoPropCircleCentroid },
                                    new List<string>() { OriginCoordinates},
                                   new List<PropertyInfo> { GetType().GetProperty("OriginCoordinates") },
                                   false);

            // The radius, area and circumference boxes are bound by reflection to their
            // properties, so editing any of them rebuilds the circle through its setter.
            List<PropertyInfo> propertyInfos = new List<PropertyInfo>()
            {
                GetType().GetProperty(nameof(CircleRadius)),
                GetType().GetProperty(nameof(CircleArea)),
                GetType().GetProperty(nameof(CircleCircumference)),
            };

            List<string> labelsList = new List<string>() { PromptMessages.etoPropCircleRadius, "Area", "Circumference" };
            AddNumericTextBoxes(labels, inputs, this, labelsList, propertyInfos, false);

            ExpandLayout(panel1Layout, labels, inputs, 0);
            TableLayout panel2Layout = new TableLayout(2, 12);
            panel2Layout.SetColumnScale(0, true);
            panel2Layout.SetColumnScale(1, true);

            List<Control> labels2 = new List<Control>();
            List<Control> inputs2 = new List<Control>();

            AddNumericTextBoxes(labels2,
                                inputs2,
                            this,
                            new List<string>() { "Number of Divisions" },
                            new List<PropertyInfo> { GetType().GetProperty(nameof(DivisionNumber)) },
                            false);

            ApeEtoCustomButton addDiv = new ApeEtoCustomButton("Add Division Pts");
            addDiv.Children.ToList()[0].MouseDown += AddPoints;

            ApeEtoCustomButton addCenter = new ApeEtoCustomButton("Add Center Pt");
            addCenter.Children.ToList()[0].MouseDown += AddCenterPoint;

            ApeEtoCustomButton addAxis = new ApeEtoCustomButton("Create Axis Line");
            addAxis.Children.ToList()[0].MouseDown += AddPointAxis;

            // After these additions both lists hold three entries, with the blank Label as filler
            // in labels2.
            labels2.AddRange(new List<Control> { new Label(), addDiv });
            inputs2.AddRange(new List<Control> { addCenter, addAxis });

            ExpandLayout(panel2Layout, labels2, inputs2, 0);

            stack.Items.Add(GetTitledBrickBorderLayout(panel1Layout, "Properties"));
            stack.Items.Add(GetTitledBrickBorderLayout(panel2Layout, "Functions"));
            // The transform group works on the document object identified by RhinoObjID.
            stack.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return stack;
        }

        private void GetObjectClick(object sender, EventArgs e)
        {
            Circle circle = GeometryOps.inputGetCircle();

            if (circle.IsValid) Value = new List<Circle>() { circle };
            else RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
        }

        private void updateCircleRadius(double radius)
        {
            try
            {
                // Panel mode starts from the binder's first circle and quick-edit mode from
                // Value's first. Plane and centre are kept, only the radius changes, and Value
                // becomes a one-circle list. Errors such as an empty list are swallowed and leave
                // Value unchanged.
                Circle cir = Binder != null
                    ? Binder.Value[0]
                    : Value[0];
                Circle circle = new Circle(cir.Plane, cir.Center, radius);
                Value = new List<Circle>() { circle };
            }
            catch { }
        }

        private void updateCircleCoordinates(string coordinates)
        {
            try
            {
                // If parsing yields no point, pts[0] throws, and the catch leaves the circle as it
                // was.
                List<Point3d> pts = GeometryOps.stringToPts(new List<string>() { coordinates });
                Circle cir = Binder != null
                    ? Binder.Value[0]
                    : Value[0];
                Circle circle = new Circle(cir.Plane, pts[0], cir.Radius);
                Value = new List<Circle>() { circle };
            }
            catch { }
        }

        private void updateCircleOrigin(Point3d center)
        {
            try
            {
                Circle cir = Binder != null
                    ? Binder.Value[0]
                    : Value[0];
                Circle circle = new Circle(cir.Plane, center, cir.Radius);
                Value = new List<Circle>() { circle };
            }
            catch { }
        }

        public void RefreshProperties()
        {
            // SuspendUpdate is set, so the setters raise PropertyChanged but no circle is
            // rebuilt.
            SuspendUpdate = true;

            Origin = Binder.Value[0].Center;
            OriginCoordinates = UIStringOperations.GetCoordinateString(Binder.Value[0].Center);
            CircleRadius = Math.Round(Binder.Value[0].Radius, UIStyles.etoPanelRounding);

            // SuspendUpdate is cleared afterwards so that later edits rebuild the circle again.
            SuspendUpdate = false;
        }

        private void AddPointAxis(object o, EventArgs e)
        {
            // Each tool button wraps its document changes in an undo record that is ended in
            // finally, so the record closes even if adding geometry throws.
            uint GUID = RhinoDoc.ActiveDoc.BeginUndoRecord("Create Axis Line");
            try
            {
                // The normal is unitized and scaled by the radius, so the axis line starts at the
                // centre and is as long as the radius; for radius 5 it ends 5 units along the
                // plane normal.
                Vector3d normal = Value[0].Plane.Normal;
                normal.Unitize();
                normal *= Value[0].Radius;
                Line line = new Line(Value[0].Center, normal);

                RhinoDoc.ActiveDoc.Objects.AddLine(line);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(GUID);
            }
            RhinoApp.SetFocusToMainWindow();
        }

        private void AddCenterPoint(object o, EventArgs e)
        {
            uint GUID = RhinoDoc.ActiveDoc.BeginUndoRecord("Add Center Pt");
            try
            {
                RhinoDoc.ActiveDoc.Objects.AddPoint(Value[0].Center);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(GUID);
            }
            RhinoApp.SetFocusToMainWindow();
        }

        private void AddPoints(object o, EventArgs e)
        {
            uint GUID = RhinoDoc.ActiveDoc.BeginUndoRecord("Add Division Pts");
            try
            {
                Circle cir = Value[0];
                // DivideByCount returns curve parameters, with ends included by the true argument,
                // and each parameter becomes a point through PointAt.
                double[] pts = cir.ToNurbsCurve()
                    .DivideByCount(DivisionNumber, true);

                foreach (double item in pts)
                {
                    RhinoDoc.ActiveDoc.Objects.AddPoint(cir.ToNurbsCurve().PointAt(item));
                }
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(GUID);
            }
            RhinoApp.SetFocusToMainWindow();
        }

        private void updateCircleArea(double newArea)
        {
            try
            {
                // Inverts A = πr²; for example, an area of 314.16 gives a radius of about 10. The
                // new circle keeps plane and centre.
                double newRadius = Math.Sqrt(Convert.ToDouble(newArea) / Math.PI);
                Circle cir = new Circle(Value[0].Plane, Value[0].Center, newRadius);
                Value = new List<Circle>() { cir };
            }
            catch { }
        }

        private void updateCircleCircumference(double circumference)
        {
            try
            {
                Circle cir = new Circle(Value[0].Plane, Value[0].Center, Value[0].Radius);
                // Setting Circumference rescales the radius to C/2π; for example, 62.83 gives a
                // radius of about 10.
                cir.Circumference = circumference;
                Value = new List<Circle>() { cir };
            }
            catch { }
        }

        private void UpdateBrickValue(Guid id)
        {
            try
            {
                // Reads the circle back from the document object with this ID, which must be an
                // ArcCurve for TryGetCircle to be reached.
                ObjectAttributes attribs = RhinoObj.Attributes.Duplicate();

                (RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as ArcCurve).TryGetCircle(out Circle updatedCircle);

                Value = new List<Circle>() { updatedCircle };
            }
            catch { }
        }

        private void ReplaceCircle(Guid id, Circle newCircle)
        {
            if (newCircle.IsValid)
            {
                Rhino.DocObjects.ObjectAttributes attribs = RhinoObj.Attributes.Duplicate();

                // The old object is deleted and a new circle is added with a copy of its
                // attributes and then selected. An invalid circle keeps the old object and
                // reselects it instead.
                RhinoDoc.ActiveDoc.Objects.Delete(id, true);

                Guid newID = RhinoDoc.ActiveDoc.Objects.AddCircle(newCircle, attribs);
                RhinoDoc.ActiveDoc.Objects.Select(newID, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }
        }

        private void OnBrickPropertyChanged(object o, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(Value))
            {
                // An invalid circle is not written to the document; a message is printed instead.
                Circle cir = Value[0];
                if (cir.IsValid)
                {
                    uint GUID = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Circle Object");
                    try
                    {
                        // The document object is replaced by an ArcCurve of the new circle inside
                        // an undo record that is ended in finally.
                        RhinoObjectReplacer.ReplaceRhinoObject(
                            RhinoDoc.ActiveDoc,
                            RhinoObjID,
                            new ArcCurve(Value[0]));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        RhinoDoc.ActiveDoc.EndUndoRecord(GUID);
                    }

                    RhinoApp.SetFocusToMainWindow();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
                else
                    RhinoApp.WriteLine("Entered invalid value.");
            }

            if (e.PropertyName is nameof(Refresh))
            {
                // On Refresh the circle is reloaded from the custom curve's geometry, which must
                // be an ArcCurve. Assigning Value then raises the Value branch above.
                if (((ArcCurve)CustomCurve.Geometry).TryGetCircle(out Circle cir))
                    Value = new List<Circle>() { cir };
            }
        }
    }
}
