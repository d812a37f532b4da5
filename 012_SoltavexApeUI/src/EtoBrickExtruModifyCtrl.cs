/*
 * Two Eto property panels edit a selected Rhino object in place: one for a pipe-shaped extrusion,
 * one for a sphere brep. Each constructor looks up the object in the active document, fills its
 * backing fields from the geometry, builds its layout, and subscribes to its own PropertyChanged
 * so that a new Value is written back to the document inside an undo record. Editable properties
 * store their value in RhiObjVMSingleton, whose fields also seed the initial values of new
 * instances, and then rebuild geometry unless SuspendUpdate is set. SuspendUpdate is raised while
 * fields are refreshed or controls are bound, so those writes don't cause rebuilds.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.UI;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using static Soltavex.Ape.UI.UIStyles;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Adds inner and outer radius and cap flags to the inherited extrusion brick; ExtrusionHeight,
    /// SuspendUpdate, Value and RhinoObjID come from the base class.
    /// </summary>
    public class EtoExtrusionTubeBrick : EtoExtrusionBrick
    {
        #region EtoExtrusionTube fields
        /// <summary>
        /// Circles read from the extrusion's profile curves; CreatePipe takes the plane of
        /// OuterProfile to place the rebuilt cylinder.
        /// </summary>
        private Circle _innerProfile;
        private Circle _outerProfile;

        /// <summary>
        /// Starts from the singleton's stored value, but the constructor overwrites it with the
        /// radius actually measured on the extrusion.
        /// </summary>
        private double _innerRadius = RhiObjVMSingleton.GetInstance().vanillaTube_RadInner;
        public double InnerRadius
        {
            get { return _innerRadius; }
            // Order matters: the field is stored before CreatePipe runs, because CreatePipe reads
            // the property to build the new tube.
            set { _innerRadius = value; OnPropertyChanged("InnerRadius");
                RhiObjVMSingleton.GetInstance().vanillaTube_RadInner = value;   // Set the singleton value
                if (!SuspendUpdate)
                {
                    CreatePipe(); // Trigger containing pipe creation function
                }
            }
        }

        private double _outerRadius = RhiObjVMSingleton.GetInstance().vanillaTube_RadOuter;
        public double OuterRadius
        {
            get { return _outerRadius; }
            // Same sequence as InnerRadius: store, notify, copy to the singleton, then rebuild
            // unless suspended.
            set { _outerRadius = value; OnPropertyChanged("OuterRadius");
                RhiObjVMSingleton.GetInstance().vanillaTube_RadOuter = value;   // Set the singleton value
                if (!SuspendUpdate)
                {
                    CreatePipe(); // Trigger containing pipe creation function
                }
            }
        }

        public Circle InnerProfile
        {
            get { return _innerProfile; }
            set { _innerProfile = value; OnPropertyChanged("InnerProfile"); }
        }

        public Circle OuterProfile
        {
            get { return _outerProfile; }
            set { _outerProfile = value; OnPropertyChanged("OuterProfile"); }
        }

        /// <summary>
        /// Both cap flags read and write the singleton's cylinder cap fields, so a change here also
        /// becomes the starting value of any brick that reads those fields.
        /// </summary>
        private bool _capBottom = RhiObjVMSingleton.GetInstance().vanillaCylinder_CapBottom;
        public bool CapBottom
        {
            get { return _capBottom; }
            set { _capBottom = value; OnPropertyChanged("CapBottom");
                RhiObjVMSingleton.GetInstance().vanillaCylinder_CapBottom = value;   // Set the singleton value
                if (!SuspendUpdate)
                {
                    CreatePipe(); // Trigger containing pipe creation function
                }
            }
        }

        private bool _capTop = RhiObjVMSingleton.GetInstance().vanillaCylinder_CapTop;
        public bool CapTop
        {
            get { return _capTop; }
            set { _capTop = value; OnPropertyChanged("CapTop");
                RhiObjVMSingleton.GetInstance().vanillaCylinder_CapTop = value;   // Set the singleton value
                if (!SuspendUpdate)
                {
                    CreatePipe(); // Trigger containing pipe creation function
                }
            }
        }
        /// <summary>
        /// The old object is deleted and a new one added, so the stored id and object reference are
        /// moved to the new object. When the extrusion is invalid, the document is left alone, the
        /// original is reselected, and a message is printed.
        /// </summary>
        private void ReplaceTube(Guid id, Extrusion newExt)
        {
            if (newExt.IsValid)
            {
                // Attributes are copied before the delete, because RhinoObj refers to the object
                // being removed; the copy lets the new tube keep the same layer, colour and name.
                ObjectAttributes attr = RhinoObj.Attributes.Duplicate();
                RhinoDoc.ActiveDoc.Objects.Delete(id, true);
                // AddExtrusion returns a new id, which is stored in RhinoObjID so later calls
                // refer to the new object.
                Guid targGUID = RhinoDoc.ActiveDoc.Objects.AddExtrusion(newExt, attr);
                RhinoObjID = targGUID;
                RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(targGUID);
                RhinoDoc.ActiveDoc.Objects.Select(targGUID, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                // Clearing the selection first leaves only the unchanged original selected.
                RhinoDoc.ActiveDoc.Objects.UnselectAll(); // Unselect Objects
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }
        }

        /// <summary>
        /// Rebuilds the whole tube from the current properties. Example: OuterRadius 5, InnerRadius
        /// 3 and height 10 give a 10-tall tube with a wall 2 thick. Any exception here or in
        /// ReplaceTube is swallowed, so the document stays as it was while the property keeps its
        /// new value.
        /// </summary>
        private void CreatePipe()
        {
            try
            {
                // The outer circle takes its plane from OuterProfile and its radius from
                // OuterRadius, so typing a new OuterRadius changes the cylinder built here.
                Cylinder c = new Cylinder(new Circle(OuterProfile.Plane, OuterRadius), ExtrusionHeight);
                Extrusion newTube = Extrusion.CreatePipeExtrusion(c, InnerRadius, CapTop, CapBottom);
                ReplaceTube(RhinoObjID, newTube);
            }
            catch  { }
        }
        #endregion


        #region EtoExtrusionTube Constructors
        /// <summary>
        /// Value[0] must exist, since every field below is read from the first extrusion in the
        /// list.
        /// </summary>
        public EtoExtrusionTubeBrick(List<Extrusion> extrusions, Guid ID) : base(extrusions, ID)
        {
            currentValue = extrusions;

            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);

            // Stored as text because it is only shown in a read-only row.
            _isClosed = Value[0].IsSolid.ToString();
            // The height is the length of the extrusion's path line.
            _extrusionHeight = Value[0].PathLineCurve().GetLength();
            // Profile 0 is treated as the outer wall and profile 1 as the inner hole, matching how
            // the pipe is rebuilt.
            Value[0].Profile3d(0,0).TryGetCircle(out var outerCircle);
            _outerProfile = outerCircle;
            _outerRadius = outerCircle.Radius;
            Value[0].Profile3d(1,0).TryGetCircle(out var innerCircle);
            _innerProfile = innerCircle;
            _innerRadius = innerCircle.Radius;
            // The fields above were written directly, not through the setters, so construction
            // never triggers CreatePipe.
            SuspendUpdate = false;
            Content = GetLayout();

            // Reacts only to Value changes. Objects.Replace keeps the same object id, and
            // RefreshProperties then resyncs the backing fields. The finally block closes the undo
            // record even when Replace throws, then returns focus to Rhino and redraws.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName != "Value") return;
                if (!Value[0].IsValid) { RhinoApp.WriteLine("Entered invalid value."); return; }

                uint id = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Extrusion Object");

                try
                {
                    RhinoObject ro = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);
                    RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(ro), Value[0]);
                    RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
                    RefreshProperties();

                }
                catch { }
                finally
                {
                    RhinoDoc.ActiveDoc.EndUndoRecord(id);
                    RhinoApp.SetFocusToMainWindow();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };

            ApplyBrickStyles(this);
        }
        #endregion

        #region EtoExtrusionTube methods

        /// <summary>
        /// Builds three bordered groups stacked vertically: editable properties, function buttons,
        /// and the array transform group.
        /// </summary>
        private Control GetLayout()
        {
            var SL = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            TableLayout baseExpandedDoubleTextControlOptions = new TableLayout(2, 6);
            baseExpandedDoubleTextControlOptions.SetColumnScale(0, true);
            baseExpandedDoubleTextControlOptions.SetColumnScale(1, true);

            // Read-only display of IsClosed
            var dispNames = new List<string>() { PromptMessages.etoPropBrepIsClosed };
            var propVals = new List<string>() { IsClosed };
            var propNames = new List<string>() { "IsClosed" };
            // Produces two parallel lists, labels in fDisp and value controls in fProp. Later
            // additions must go on in pairs at matching positions, because ExpandLayout lays them
            // out row by row.
            GetBrickLayoutDisplayComponentLists(this, dispNames, propVals, propNames, out var fDisp, out var fProp);

            // Names and PropertyInfo entries are in the same order, so each label sits next to the
            // text box bound to that property.
            var publNames = new[] { "ExtrusionHeight", "OuterRadius", "InnerRadius" }.ToList();
            var propTypes = new[] { GetType().GetProperty("ExtrusionHeight"), GetType().GetProperty("OuterRadius"), GetType().GetProperty("InnerRadius") }.ToList();
            AddNumericTextBoxes(fDisp, fProp, this, publNames, propTypes, readOnly: false);   // Double Label / Entry pairs

            // Suspended while the check boxes bind two-way, so an initial push from the binding
            // into CapBottom or CapTop does not rebuild the pipe.
            SuspendUpdate = true;
            var capBottomLabel = new ApeEtoCustomLabelExpanded("Cap Bottom");
            var capBottomCheck = new ApeEtoCustomCheckBox(CapBottom);
            capBottomCheck.Bind<double>("Value", this, "CapBottom", DualBindingMode.TwoWay);
            var capTopLabel = new ApeEtoCustomLabelExpanded("Cap Top");
            var capTopCheck = new ApeEtoCustomCheckBox(CapTop);
            capTopCheck.Bind<double>("Value", this, "CapTop", DualBindingMode.TwoWay);
            SuspendUpdate = false;

            // Labels and check boxes are appended in the same order to keep each pair on one row.
            fDisp.AddRange(new List<Control>() { capBottomLabel, capTopLabel });
            fProp.AddRange(new List<Control>() { capBottomCheck, capTopCheck });
            ExpandLayout(baseExpandedDoubleTextControlOptions, fDisp, fProp, 0);

            #region Function Control Groups
            TableLayout FunctionActions = new TableLayout(2, 12);
            FunctionActions.SetColumnScale(0, true);
            FunctionActions.SetColumnScale(1, true);
            var functionsLeft = new List<Control>();
            var functionsRight = new List<Control>();

            var getProfileButton = new ApeEtoCustomButton("Get Profile Curve");
            // The handler goes on the button's first child, which receives the mouse press.
            getProfileButton.Children.ToList()[0].MouseDown += OnGetProfileCurveMouseDown;
            var addAxisButton = new ApeEtoCustomButton("Add Axis");
            addAxisButton.Children.ToList()[0].MouseDown += OnAddAxisMouseDown;

            functionsLeft.AddRange(new List<Control>() { getProfileButton });
            functionsRight.AddRange(new List<Control>() { addAxisButton });
            ExpandLayout(FunctionActions, functionsLeft, functionsRight, 0);

            SL.Items.Add(GetTitledBrickBorderLayout(baseExpandedDoubleTextControlOptions, "Properties"));
            SL.Items.Add(GetTitledBrickBorderLayout(FunctionActions, "Functions"));
            SL.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));
            #endregion

            return SL;
        }

        /// <summary>
        /// Rereads the geometry after a replace and writes the backing fields directly, so no
        /// notifications or rebuilds fire during the refresh.
        /// </summary>
        private void RefreshProperties()
        {
            SuspendUpdate = true;
            _isClosed = Value[0].IsSolid.ToString();
            _extrusionHeight = Value[0].PathLineCurve().GetLength();
            Value[0].Profile3d(0, 0).TryGetCircle(out var outerCircle);
            _outerProfile = outerCircle;
            Value[0].Profile3d(1, 0).TryGetCircle(out var innerCircle);
            _innerProfile = innerCircle;
            SuspendUpdate = false;
        }

        /// <summary>
        /// GetProfile and AddAxis are inherited; each click runs inside an undo record named after
        /// the action, so one undo reverses it.
        /// </summary>
        private void OnGetProfileCurveMouseDown(object o, MouseEventArgs e)
        {
            WrapInUndo(RhinoDoc.ActiveDoc, "Get Profile Curve", () => GetProfile());
        }

        private void OnAddAxisMouseDown(object o, MouseEventArgs e)
        {
            WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", () => AddAxis());
        }

        #endregion
    }
    /// <summary>
    /// Sphere panel whose Value is a list of breps, of which only the first is read or replaced.
    /// </summary>
    public class EtoSphereBrick : EtoBrickBase<List<Brep>>
    {
        #region EtoSphere fields
        private string _area;
        public string Area
        {
            get => _area;
            set { _area = value; OnPropertyChanged("Area"); }
        }

        private string _volume;
        public string Volume
        {
            get => _volume;
            set { _volume = value; OnPropertyChanged("Volume"); }
        }

        /// <summary>
        /// Seeded from the singleton; the constructor then overwrites it with the radius measured
        /// on the brep.
        /// </summary>
        private double _radius = RhiObjVMSingleton.GetInstance().vanillaSphere_Radius;

        public double Radius
        {
            get => _radius;
            // Unlike the tube setters, the singleton is updated only when not suspended.
            // UpdateSphereRadius assigns Value, and the constructor's "Value" handler then writes
            // the new brep into the document.
            set { _radius = value; OnPropertyChanged("Radius");
                if (!SuspendUpdate)
                {
                RhiObjVMSingleton.GetInstance().vanillaSphere_Radius = value;   // Set the singleton value
                UpdateSphereRadius(value);

                }
            }
        }
        #endregion

        #region EtoSphere Constructors
        public EtoSphereBrick(List<Brep> breps,  Guid ID)
        {
            currentValue = breps;

            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);

            // Area and volume are rounded to etoPanelRounding decimals, kept as display strings,
            // and set only here.
            _area = Math.Round(Value[0].GetArea(), UIStyles.etoPanelRounding).ToString();
            _volume = Math.Round(Value[0].GetVolume(), UIStyles.etoPanelRounding).ToString();
            SuspendUpdate = true;
            // Example: a measured radius of 4.123456 with a rounding of 3 is stored as 4.123.
            _radius = Math.Round(TryGetSphere(Value[0]).Radius, UIStyles.etoPanelRounding);
            SuspendUpdate = false;
            Content = GetQuickEditLayout();

            // Reacts only to Value changes and replaces the document object inside an undo record.
            // The finally block ends the record even if the replacement throws.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName != "Value") return;
                if (!Value[0].IsValid) { RhinoApp.WriteLine("Entered invalid value."); return; }

                uint id = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Sphere Object");

                try
                {
                    RhinoObjectReplacer.ReplaceRhinoObject(RhinoDoc.ActiveDoc, RhinoObjID, Value[0]);
                }
                catch { }
                finally
                {
                    RhinoDoc.ActiveDoc.EndUndoRecord(id);
                    RhinoApp.SetFocusToMainWindow();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };

            ApplyBrickStyles(this);
        }
        #endregion
        #region EtoBrick Shared methods
        // Populate Property Window Contents
        private Control GetQuickEditLayout()
        {
            var SL = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            // The row count is sized from the number of public properties plus one, which leaves
            // more rows than the panel fills.
            TableLayout baseExpandedDoubleTextControlOptions = new TableLayout(2, GetType().GetProperties().Length + 1);
            baseExpandedDoubleTextControlOptions.SetColumnScale(0, true);
            baseExpandedDoubleTextControlOptions.SetColumnScale(1, true);

            var propNames = new[] { "Area", "Volume"}.ToList();
            var dispNames = new [] { PromptMessages.etoPropSurfaceArea, PromptMessages.etoPropMeshVolume }.ToList();
            var propVals = new [] { Area, Volume }.ToList();
            GetBrickLayoutDisplayComponentLists(this, dispNames, propVals, propNames, out var fDisp, out var fProp);

            // The label comes from PromptMessages, while the bound property is looked up by the
            // name "Radius".
            AddNumericTextBoxes(fDisp, fProp, this, new [] { PromptMessages.etoPropCircleRadius }.ToList(), new[] { GetType().GetProperty("Radius") }.ToList(), readOnly: false);   // Double Label / Entry pairs

            ExpandLayout(baseExpandedDoubleTextControlOptions, fDisp, fProp, 0);

            #region Function Control Groups
            TableLayout FunctionActions = new TableLayout(2, 12);
            FunctionActions.SetColumnScale(0, true);
            FunctionActions.SetColumnScale(1, true);
            var functionsLeft = new List<Control>();
            var functionsRight = new List<Control>();

            var addCenterButton = new ApeEtoCustomButton("Add CenterPoint");
            addCenterButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add CenterPoint", () => AddCenter());
            };
            var addAxisButton = new ApeEtoCustomButton("Add Axis");
            addAxisButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", () => AddAxis());
            };

            functionsLeft.AddRange(new List<Control>() { addCenterButton });
            functionsRight.AddRange(new List<Control>() { addAxisButton });
            ExpandLayout(FunctionActions, functionsLeft, functionsRight, 0);

            SL.Items.Add(GetTitledBrickBorderLayout(baseExpandedDoubleTextControlOptions, "Properties"));
            // Each button handler wraps its action in a named undo record.
            SL.Items.Add(GetTitledBrickBorderLayout(FunctionActions, "Functions"));               // Toggle addition of Circle Center Point and Axis Line 
            #endregion
            SL.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return SL;
        }

        /// <summary>
        /// Writes the radius field directly, bypassing the setter, so neither the singleton nor the
        /// geometry is touched.
        /// </summary>
        private void RefreshProperties()
        {
            SuspendUpdate = true;
            _radius = Math.Round(TryGetSphere(Value[0]).Radius, UIStyles.etoPanelRounding);
            SuspendUpdate = false;
        }

        /// <summary>
        /// Keeps the current centre and changes only the radius. Example: a sphere at the origin
        /// with radius 10, edited to 15, becomes a radius-15 sphere still at the origin. Exceptions
        /// are swallowed, leaving Value unchanged.
        /// </summary>
        private void UpdateSphereRadius(double newRadius)
        {
            try
            {
                Sphere newSphere = new Sphere(TryGetSphere(Value[0]).Center, newRadius);
                Value = new List<Brep>() { newSphere.ToBrep() };
            }
            catch { }
        }

        /// <summary>
        /// Reads the sphere from the first surface of Value[0]. The radius-10 sphere on WorldXY is
        /// returned only when that read throws, for example when the brep has no surfaces.
        /// </summary>
        private Sphere TryGetSphere(Brep brep)
        {
            Sphere t = new Sphere(Plane.WorldXY, 10);
            try
            {
                Value[0].Surfaces[0].TryGetSphere(out Sphere dummy);
                t = dummy;
            }
            catch { }
            return t;
        }
        #endregion

        #region EtoFunctions
        /// <summary>
        /// Adds a point object at the sphere centre; the button handler supplies the undo record.
        /// </summary>
        private void AddCenter()
        {
            try
            {
                RhinoDoc.ActiveDoc.Objects.AddPoint(TryGetSphere(Value[0]).Center);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }
        /// <summary>
        /// The poles lie on the Z axis of the sphere's plane, so a radius-5 sphere on WorldXY at
        /// the origin gives a line from (0,0,5) to (0,0,-5).
        /// </summary>
        private void AddAxis()
        {
            try
            {
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(TryGetSphere(Value[0]).NorthPole, TryGetSphere(Value[0]).SouthPole));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }
        /// <summary>
        /// Assigning Value goes through the same handler as a radius edit, which writes the rebuilt
        /// brep back to the document.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            RhinoObject ro = RhinoDoc.ActiveDoc.Objects.FindId(id);
            Sphere newSphere = TryGetSphere(ro.Geometry as Brep);
            Value = new List<Brep>() { newSphere.ToBrep() };
        }

        /// <summary>
        /// Follows the same delete-and-add pattern as ReplaceTube: attributes are copied before the
        /// delete and the new brep is selected. An invalid sphere leaves the document unchanged and
        /// reselects the original.
        /// </summary>
        private void ReplaceSphere(Sphere bepSphere)
        {
            if (bepSphere.IsValid)
            {
                Brep newSphere = bepSphere.ToBrep();
                ObjectAttributes attr = RhinoObj.Attributes.Duplicate();
                RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                Guid targGUID = RhinoDoc.ActiveDoc.Objects.AddBrep(newSphere, attr);
                RhinoDoc.ActiveDoc.Objects.Select(targGUID, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                RhinoDoc.ActiveDoc.Objects.UnselectAll(); // Unselect Objects
                RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }

        }

        #endregion
    }
}
