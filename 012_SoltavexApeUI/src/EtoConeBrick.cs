/*
 * Shows an editing panel for one pointed or truncated cone, held as a Brep in the active Rhino
 * document, and writes each edit back into that document. The constructor reads the base radius,
 * top (apex) radius and height from the Brep's edges and cone surface. Setting one of those
 * numeric properties rebuilds a new Brep by revolving a straight profile line around the axis and
 * assigns it to Value. The Value handler then replaces the document object inside an undo record.
 * The setters also copy each entered value into a shared singleton, and SuspendUpdate stops them
 * from rebuilding geometry.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class EtoConeBrick : EtoBrickBase<List<Brep>>
    {
        public EtoConeBrick(List<Brep> breps, Guid ID)
        {
            // The rest of the constructor reads Value[0], so the list has to be stored before
            // anything else.
            currentValue = breps;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // The return value is not checked, so the cone is used as read even when the surface
            // is not a cone; its Radius and Height feed the pointed-cone case below.
            Value[0].Surfaces[0].TryGetCone(out Cone cone);
            _coneBrep = cone;

            // The shown values are rounded to UIStyles.etoPanelRounding digits with ties rounded
            // away from zero; with 0 digits, 2.5 becomes 3 rather than the 2 that default banker's
            // rounding gives.
            _baseRadius = Math.Round(ConeBrep.Radius, UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
            // Two or fewer edges are treated as a pointed cone with no top circle, so the top
            // radius is 0. With more edges, edge 0 is read as the base circle and edge 2 as the
            // top circle of a truncated cone.
            if(Value[0].Edges.Count <= 2)
            {
                _apexRadius = 0.0;
                // Abs keeps the shown height positive whichever way the cone's axis points.
                _coneHeight = Math.Round(Math.Abs(ConeBrep.Height), UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
            }
            else
            {
                Value[0].Edges[2].TryGetCircle(out Circle apexCircle);
                Value[0].Edges[0].TryGetCircle(out Circle baseCircle);

                _apexRadius = Math.Round(apexCircle.Radius, UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
                // This overwrites the radius taken from the cone surface, so a truncated cone
                // shows the radius of its base edge instead.
                _baseRadius = Math.Round(Math.Abs(baseCircle.Radius), UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
                // Height here is the straight distance between the two circle centres. For
                // example, centres (0,0,0) and (0,0,4) give 4.
                _coneHeight = Math.Round(baseCircle.Center.DistanceTo(apexCircle.Center), UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
            }

            // Each new valid Value refreshes ConeBrep from its surface, then replaces the document
            // object that has RhinoObjID. Exceptions from the replacement are swallowed. The
            // finally block still closes the undo record, returns focus and redraws. An invalid
            // Brep only prints a message and leaves the document as it was.
            PropertyChanged += (o, e) => {
                if (e.PropertyName == "Value")
                {
                    if (Value[0].IsValid)
                    {
                        Value[0].Surfaces[0].TryGetCone(out Cone newCone);
                        ConeBrep = newCone;
                        // The serial number returned here must reach EndUndoRecord, which is why
                        // that call sits in finally.
                        uint undoRecord = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Brep Object");
                        try
                        {
                            RhinoObjectReplacer.ReplaceRhinoObject(RhinoDoc.ActiveDoc, RhinoObjID, Value[0]);
                        }
                        catch { }
                        finally
                        {
                            RhinoDoc.ActiveDoc.EndUndoRecord(undoRecord);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else
                    {
                        RhinoApp.WriteLine("Entered invalid value.");
                    }
                }
            };

            // The layout is built after the fields are filled, so the text boxes start with the
            // values read above.
            Content = GetQuickEditLayout();
            ApplyBrickStyles(this);
        }

        // stored values on creation
        private double _baseRadius = RhiObjVMSingleton.GetInstance().vanillaCone_Radius;
        /// <summary>
        /// These initialisers run before the constructor body, which overwrites all three with
        /// values read from the geometry.
        /// </summary>
        private double _apexRadius = RhiObjVMSingleton.GetInstance().vanillaCone_Apex;
        private double _coneHeight = RhiObjVMSingleton.GetInstance().vanillaCone_Height;

        // store value for display on UpdateValue()
        public double BaseRadius
        {
            get => _baseRadius;
            // The exact double comparison skips the rest when the value is unchanged, so
            // re-entering the same number triggers no rebuild. Otherwise the order is: field,
            // notification, singleton, and then the rebuild unless SuspendUpdate is set.
            set
            {
                if (_baseRadius != value)
                {
                    _baseRadius = value;
                    OnPropertyChanged("BaseRadius");
                    RhiObjVMSingleton.GetInstance().vanillaCone_Radius = value;
                    // ChangeBaseRadius ends by assigning Value, which sends the rebuilt Brep
                    // through the Value handler into the document.
                    if (!SuspendUpdate) { ChangeBaseRadius(value); }
                }
            }
        }
        /// <summary>
        /// Same pattern as BaseRadius; the rebuild goes through ChangeApexRadius.
        /// </summary>
        public double ApexRadius
        {
            get => _apexRadius;
            set
            {
                if (_apexRadius != value)
                {
                    _apexRadius = value;
                    OnPropertyChanged("ApexRadius");
                    RhiObjVMSingleton.GetInstance().vanillaCone_Apex = value;
                    if (!SuspendUpdate) { ChangeApexRadius(value); }
                }
            }
        }
        /// <summary>
        /// Same pattern as BaseRadius; the rebuild goes through ChangeHeight.
        /// </summary>
        public double ConeHeight
        {
            get => _coneHeight;
            set
            {
                if (_coneHeight != value)
                {
                    _coneHeight = value;
                    OnPropertyChanged("ConeHeight");
                    RhiObjVMSingleton.GetInstance().vanillaCone_Height = value;
                    if (!SuspendUpdate) { ChangeHeight(value); }
                }
            }
        }

        private Cone _coneBrep;

        /// <summary>
        /// The setter always notifies, even for an equal cone. The BasePoint and ApexPoint of this
        /// cone drive AddCenter, AddAxis and the pointed-cone branches of the rebuild methods.
        /// </summary>
        public Cone ConeBrep
        {
            get => _coneBrep;
            set
            {
                _coneBrep = value;
                OnPropertyChanged("ConeBrep");
            }
        }

        private Control GetQuickEditLayout()
        {
            StackLayout stack = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            TableLayout quickEditLayout = new TableLayout(2, 6);
            quickEditLayout.SetColumnScale(0, true);
            quickEditLayout.SetColumnScale(1, true);

            List<Control> label = new List<Control>();
            List<Control> content = new List<Control>();

            // The properties are looked up by name string, so renaming one makes GetProperty
            // return null here. pInfo and pNames are paired by position, so both lists must change
            // together.
            List<PropertyInfo> pInfo = new List<PropertyInfo> { GetType().GetProperty("ConeHeight"), GetType().GetProperty("BaseRadius"), GetType().GetProperty("ApexRadius") };
            List<string> pNames = new List<string> { "Cone Height", "Base Radius", "Trunk Radius / Cone Apex" };
            AddNumericTextBoxes(label, content, this, pNames, pInfo, false);
            
            ExpandLayout(quickEditLayout, label, content, 0);     

            TableLayout functionLayout = new TableLayout(2, 12);
            functionLayout.SetColumnScale(0, true);
            functionLayout.SetColumnScale(1, true);
            List<Control> functionLabel = new List<Control>();
            List<Control> functionContent = new List<Control>();

            ApeEtoCustomButton addCenter = new ApeEtoCustomButton("Add Center");
            // The handler is attached to the button's first child control. Each press runs
            // AddCenter inside WrapInUndo.
            addCenter.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Updating Brep Object", () => AddCenter()); };

            ApeEtoCustomButton addAxis = new ApeEtoCustomButton("Add Axis");
            addAxis.Children.ToList()[0].MouseDown += delegate (object o, MouseEventArgs e) { WrapInUndo(RhinoDoc.ActiveDoc, "Updating Brep Object", () => AddAxis()); };

            functionLabel.AddRange(new List<Control> { addCenter });
            functionContent.AddRange(new List<Control> { addAxis });
            ExpandLayout(functionLayout, functionLabel, functionContent, 0);

            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(quickEditLayout, "Properties")));
            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(functionLayout, "Functions")));
            // The transform group receives the id and object as they are at layout time.
            stack.Items.Add(new StackLayoutItem(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform")));
            return stack;
        }

        private void AddCenter()
        {
            try
            {
                // The point goes at the cone's BasePoint. Any failure is swallowed, so nothing is
                // added and nothing is reported.
                RhinoDoc.ActiveDoc.Objects.AddPoint(ConeBrep.BasePoint);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }

        private void AddAxis()
        {
            try
            {
                // The line runs from BasePoint to ApexPoint. For a truncated cone, ApexPoint lies
                // beyond the top circle.
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(ConeBrep.BasePoint, ConeBrep.ApexPoint));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch { }
        }

        /// <summary>
        /// Reloads the fields from a new Brep while SuspendUpdate is set. The fields are written
        /// directly, so no change notifications fire. In the truncated branch, the base radius
        /// stays the one read from the cone surface above.
        /// </summary>
        private void RefreshProperties(List<Brep> newBrep)
        {
            SuspendUpdate = true;
            currentValue = newBrep;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);
            Value[0].Surfaces[0].TryGetCone(out Cone cone);
            _coneBrep = cone;
            _baseRadius = Math.Round(ConeBrep.Radius, UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);

            if (Value[0].Edges.Count <= 2)
            {
                _apexRadius = 0.0;
                _coneHeight = Math.Round(Math.Abs(ConeBrep.Height), UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
            }
            else
            {
                Value[0].Edges[2].TryGetCircle(out Circle apexCircle);
                Value[0].Edges[0].TryGetCircle(out Circle baseCircle);

                _apexRadius = Math.Round(apexCircle.Radius, UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
                _coneHeight = Math.Round(baseCircle.Center.DistanceTo(apexCircle.Center), UIStyles.etoPanelRounding, MidpointRounding.AwayFromZero);
            }
            SuspendUpdate = false;
        }

        /// <summary>
        /// Resizes the base circle and draws the profile from its point at parameter 0 to the point
        /// at parameter 0 on the top circle, or to the apex for a pointed cone. The profile is then
        /// revolved around the axis and capped at both ends. For example, base radius 5, top radius
        /// 2 and height 4 resized to base 6 revolve a line from (6,0,0) to (2,0,4) in the base
        /// circle's frame.
        /// </summary>
        private void ChangeBaseRadius(double newRadius)
        {
            try
            {
                LineCurve edge = new LineCurve();
                Line axis = new Line();
                if (Value[0].Edges.Count > 2)
                {
                    Value[0].Edges[0].TryGetCircle(out Circle baseCircle);
                    baseCircle.Radius = newRadius;

                    Value[0].Edges[2].TryGetCircle(out Circle apexCircle);

                    edge = new LineCurve(baseCircle.PointAt(0), apexCircle.PointAt(0));
                    axis = new Line(baseCircle.Center, apexCircle.Center);
                }
                else
                {

                    // Edge 1 is tried first as the base circle; when it gives no valid circle,
                    // edge 0 is used instead.
                    Value[0].Edges[1].TryGetCircle(out Circle baseCircle);
                    if (!baseCircle.IsValid) { Value[0].Edges[0].TryGetCircle(out baseCircle); }
                    baseCircle.Radius = newRadius;

                    Value[0].Surfaces[0].TryGetCone(out Cone cone);
                    Point3d apexPt = ConeBrep.ApexPoint;

                    edge = new LineCurve(baseCircle.PointAt(0), apexPt);
                    axis = new Line(baseCircle.Center, apexPt);
                }
                Brep coneBrep = Brep.CreateFromRevSurface(RevSurface.Create(edge, axis), true, true);
                // Assigning Value hands the new Brep to the Value handler. If any step throws, the
                // catch leaves both Value and the document unchanged.
                Value = new List<Brep> { coneBrep };

            }
            catch { }
        }
        /// <summary>
        /// A truncated cone keeps its top centre and only the top circle's radius changes. For a
        /// pointed cone, 0 keeps the point, and any other value builds a top circle of that radius
        /// at the apex. For example, base radius 5 at the origin, apex (0,0,4) and new value 1 give
        /// a profile from (5,0,0) to (1,0,4).
        /// </summary>
        private void ChangeApexRadius(double newApexRadius)
        {
            try
            {
                Circle baseCircle;
                Point3d pointOnCircle, apexPt;

                if (Value[0].Edges.Count > 2)
                {
                    Value[0].Edges[0].TryGetCircle(out baseCircle);
                    Value[0].Edges[2].TryGetCircle(out Circle apexCircle);

                    apexCircle.Radius = newApexRadius;

                    pointOnCircle = apexCircle.PointAt(0);
                    apexPt = apexCircle.Center;
                }
                else
                {

                    Value[0].Edges[1].TryGetCircle(out baseCircle);
                    if (!baseCircle.IsValid) { Value[0].Edges[0].TryGetCircle(out baseCircle); }

                    Value[0].Surfaces[0].TryGetCone(out Cone cone);

                    if(newApexRadius == 0)
                    {
                        pointOnCircle = ConeBrep.ApexPoint;
                        apexPt = ConeBrep.ApexPoint;
                    }
                    else
                    {
                        apexPt = ConeBrep.ApexPoint;
                        // The circle copies the base plane's orientation but is centred on the
                        // apex, so it lies parallel to the base.
                        Circle apexCircle = new Circle(baseCircle.Plane, apexPt, newApexRadius);
                        pointOnCircle = apexCircle.PointAt(0);
                    }
                }
                LineCurve edge = new LineCurve(baseCircle.PointAt(0), pointOnCircle);
                // The axis always runs from the base centre to the apex or top centre, so this
                // edit keeps the height.
                Line axis = new Line(baseCircle.Center, apexPt);
                Brep coneBrep = Brep.CreateFromRevSurface(RevSurface.Create(edge, axis), true, true);

                Value = new List<Brep> { coneBrep };
            }
            catch { }
        }
        /// <summary>
        /// Keeps the base circle and the axis direction and moves the top by newHeight along that
        /// direction. For a truncated cone, the top circle is first moved onto the base plane, so
        /// its point at parameter 0 starts at base level; a top radius of 2 over an XY base gives
        /// (2,0,0), which is lifted to (2,0,newHeight).
        /// </summary>
        private void ChangeHeight(double newHeight)
        {
            try
            {
                LineCurve edge = new LineCurve();
                Line axis = new Line();
                Vector3d axisVector;
                if (Value[0].Edges.Count > 2)
                {
                    Value[0].Edges[0].TryGetCircle(out Circle baseCircle);
                    Value[0].Edges[2].TryGetCircle(out Circle apexCircle);

                    axis = new Line(baseCircle.Center, apexCircle.Center);
                    // The direction runs from the base centre to the top centre; e.g. centres
                    // (0,0,0) and (0,0,5) give (0,0,1), scaled to (0,0,newHeight).
                    axisVector = apexCircle.Center - baseCircle.Center;
                    axisVector.Unitize();
                    axisVector *= newHeight;

                    apexCircle.Plane = baseCircle.Plane;
                    Transform xForm = Transform.Translation(axisVector);
                    Point3d pointOnCircle = apexCircle.PointAt(0);
                    pointOnCircle.Transform(xForm);

                    edge = new LineCurve(baseCircle.PointAt(0), pointOnCircle);
                }
                else
                {

                    Value[0].Edges[1].TryGetCircle(out Circle baseCircle);
                    if (!baseCircle.IsValid) { Value[0].Edges[0].TryGetCircle(out baseCircle); }

                    Value[0].Surfaces[0].TryGetCone(out Cone cone);
                    Point3d apexPt = ConeBrep.ApexPoint;

                    // Pointed case: for base centre (0,0,0), apex (0,0,5) and newHeight 8, the
                    // unit direction (0,0,1) is scaled to (0,0,8). That is added to the base
                    // centre, giving a new apex at (0,0,8).
                    axisVector = apexPt - baseCircle.Center;
                    axisVector.Unitize();
                    axisVector *= newHeight;
                    apexPt = baseCircle.Center;

                    Transform xForm = Transform.Translation(axisVector);
                    apexPt.Transform(xForm);

                    edge = new LineCurve(baseCircle.PointAt(0), apexPt);
                    axis = new Line(baseCircle.Center, apexPt);
                }
                Brep coneBrep = Brep.CreateFromRevSurface(RevSurface.Create(edge, axis), true, true);

                Value = new List<Brep> { coneBrep };
            }
            catch { }
        }

        /// <summary>
        /// Rereads the document object by id and assigns its Brep to Value, which sends it back
        /// through the Value handler. If the object is not a Brep, brep is null and the next line
        /// throws.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            RhinoObj.Attributes.Duplicate();
            Brep brep = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Brep;
            brep.Surfaces[0].TryGetCone(out Cone cone);
            ConeBrep = cone;
            Value = new List<Brep> { brep };
        }

        /// <summary>
        /// A valid cone is re-added with the old object's copied attributes and then selected;
        /// RhinoObjID keeps the old id. An invalid cone leaves the document as it was, reselects
        /// only the old object and prints a message.
        /// </summary>
        private void ReplaceCone(Guid id, Brep coneBrep)
        {
            if (coneBrep.IsValid)
            {
                var attributes = RhinoObj.Attributes.Duplicate();
                RhinoDoc.ActiveDoc.Objects.Delete(id, true);
                Guid newGUID = RhinoDoc.ActiveDoc.Objects.AddBrep(coneBrep, attributes);
                RhinoDoc.ActiveDoc.Objects.Select(newGUID, true);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            else
            {
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
                RhinoApp.WriteLine("Entered invalid value.");
            }
        }
    }
}
