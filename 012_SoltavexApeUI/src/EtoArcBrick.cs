/*
 * Edits one Rhino arc from a panel and writes every change back to the document. Four bound
 * properties hold the center as a coordinate string, the radius, the length and the rotation
 * angle. Each setter stores the new value in the shared singleton of defaults and rebuilds the
 * first arc in Value. A "Value" change notification then replaces the document object inside an
 * undo record. Rotation is the exception: it transforms the document object directly and reads the
 * result back into Value. Buttons pick a new center or add a center point or a normal axis line,
 * and a transform group below arrays the object.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using Rhino.DocObjects;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Value is a list, but every method reads and writes only element 0, so the list must hold at
    /// least one arc.
    /// </summary>
    public class EtoArcBrick : EtoBrickBase<List<Arc>>
    {
        // Shadow properties for the public properties
        private string _originCoordinates { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArc_Centroid;
        private double _radius { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArc_Radius;
        private double _length { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArc_Length;
        private double _rotationAngle { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArc_RotationAngle;

        // Properties with change notification that update the arc
        public string OriginCoordinates
        {
            get { return _originCoordinates; }
            set
            {
                // Skipping equal values means writing back an unchanged string raises no
                // notification and does not rebuild the arc.
                if (_originCoordinates != value)
                {
                    _originCoordinates = value;
                    OnPropertyChanged("OriginCoordinates");
                    // While the base class's SuspendUpdate is set, only the backing field and the
                    // notification change; the singleton and the arc are left as they are.
                    if (!SuspendUpdate)
                    {
                        // Storing the value in the singleton lets later bricks start from the last
                        // entered center.
                        RhiObjVMSingleton.GetInstance().vanillaArc_Centroid = value;
                        CentroidCoordinateArcUpdate(_originCoordinates);
                    }
                        
                }
            }
        }

        public double Radius
        {
            get { return _radius; }
            set
            {
                // Doubles are compared exactly, so any difference, however small, rebuilds the
                // arc.
                if (_radius != value)
                {
                    _radius = value;
                    OnPropertyChanged("Radius");
                    if (!SuspendUpdate)
                    {
                        RhiObjVMSingleton.GetInstance().vanillaArc_Radius = value;
                        RadiusArcUpdate(_radius);
                    }
                }
            }
        }

        public double Length
        {
            get { return _length; }
            set
            {
                if (_length != value)
                {
                    _length = value;
                    OnPropertyChanged("Length");
                    if (!SuspendUpdate)
                    {
                        RhiObjVMSingleton.GetInstance().vanillaArc_Length = value;
                        LengthArcUpdate(_length);
                    }
                }
            }
        }

        public double RotationAngle
        {
            get { return _rotationAngle; }
            set
            {
                if (_rotationAngle != value)
                {
                    _rotationAngle = value;
                    OnPropertyChanged("RotationAngle");
                    if (!SuspendUpdate)
                    {
                        RhiObjVMSingleton.GetInstance().vanillaArc_RotationAngle = value;
                        // The full angle is passed on each change, but the rotation is applied to
                        // the object's current state, so successive entries add up instead of
                        // setting an absolute angle.
                        RotationAngleArcUpdate(_rotationAngle);
                    }
                }
            }
        }

        private bool suspendPropertyUpdate { get; set; } = false;

        /// <summary>
        /// Fields are read from the first arc and rounded to UIStyles.etoPanelRounding digits; with
        /// 2 digits a radius of 2.34567 shows as 2.35. The rotation angle is not read from the arc;
        /// it comes from the singleton, so it shows the last value entered.
        /// </summary>
        public EtoArcBrick(List<Arc> arcs, Guid ID) : base()
        {
            Value = arcs;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            _originCoordinates = UIStringOperations.GetCoordinateString(Value[0].Center);
            _radius = Math.Round(Value[0].Radius, UIStyles.etoPanelRounding);
            _length = Math.Round(Value[0].Length, UIStyles.etoPanelRounding);
            _rotationAngle = RhiObjVMSingleton.GetInstance().vanillaArc_RotationAngle;
            // The layout is built only after the fields are set, so the boxes open with the arc's
            // values.
            Content = GetLayout();
            // Every change to Value replaces the document object with an ArcCurve of the first
            // arc. Exceptions are swallowed, but the finally block still closes the undo record,
            // returns focus to the main window and redraws.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    uint record = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Arc Object");
                    try
                    {
                        RhinoObjectReplacer.ReplaceRhinoObject(RhinoDoc.ActiveDoc, RhinoObjID, new ArcCurve(Value[0]));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        RhinoDoc.ActiveDoc.EndUndoRecord(record);
                        RhinoApp.SetFocusToMainWindow();
                        RhinoDoc.ActiveDoc.Views.Redraw();
                    }
                }
            };
            ApplyBrickStyles(this);
        }

        /// <summary>
        /// Assigns the backing fields directly, so the arc is re-read without notifications,
        /// singleton writes or an arc rebuild.
        /// </summary>
        private void RefreshProperties()
        {
            suspendPropertyUpdate = true;
            _originCoordinates = UIStringOperations.GetCoordinateString(Value[0].Center);
            _radius = Math.Round(Value[0].Radius, UIStyles.etoPanelRounding);
            _length = Math.Round(Value[0].Length, UIStyles.etoPanelRounding);
            _rotationAngle = RhiObjVMSingleton.GetInstance().vanillaArc_RotationAngle;
            suspendPropertyUpdate = false;
        }

        private Eto.Forms.Control GetLayout()
        {
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = Eto.Forms.Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch
            };

            //BRICK PROPERTIES:
            TableLayout TableLayoutProperties = new TableLayout(2, 6);
            // Both columns get a scale, so they share the panel width.
            TableLayoutProperties.SetColumnScale(0);
            TableLayoutProperties.SetColumnScale(1);

            List<Control> BricksColumn1 = new List<Control>();
            List<Control> BricksColumn2 = new List<Control>();

            // Add Coordinate Custom TextBoxes:
            AddCoordinateTextBoxes(BricksColumn1, BricksColumn2, this, new List<string>() { { PromptMessages.etoPropCircleCentroid } }, new List<string>() { { OriginCoordinates } },
                new List<PropertyInfo>() { { GetType().GetProperty("OriginCoordinates") } }, false);

            // Arc Radius, Length, Rotation:
            var props = new List<PropertyInfo>()
            {
                {typeof(EtoArcBrick).GetProperty("Radius")},
                {typeof(EtoArcBrick).GetProperty("Length")},
                {typeof(EtoArcBrick).GetProperty("RotationAngle")}
            };

            // Add Header Labels
            var headerLabels = new List<string>()
            {
                {"Radius"},
                {"Length"},
                {"Rotate"}
            };

            // Labels and properties are matched by list position and must stay in the same order.
            AddNumericTextBoxes(BricksColumn1, BricksColumn2, this, headerLabels, props, false);

            ExpandLayout(TableLayoutProperties, BricksColumn1, BricksColumn2);

            //BRICK FUNCTIONALITY
            TableLayout TableLayoutFuncitons = new TableLayout(2, 12);
            TableLayoutFuncitons.SetColumnScale(0);
            TableLayoutFuncitons.SetColumnScale(1);

            List<Control> itemsOnRow1 = new List<Control>();
            List<Control> itemsOnRow2 = new List<Control>();

            var btnSetCenter = new ApeEtoCustomButton("Set Center");
            // The handler is attached to the button's first child on mouse down; ElementAt(0)
            // throws if the button has no children.
            btnSetCenter.Children.ToList().ElementAt(0).MouseDown += (object o, MouseEventArgs e) =>
            {
                // Wrapping the call makes the center change a single undo step.
                WrapInUndo(RhinoDoc.ActiveDoc, "Updating Arc Object", () =>
                {
                    SetCenter();
                });
            };
            var btnAddCenter = new ApeEtoCustomButton("Add Center");
            btnAddCenter.Children.ToList().ElementAt(0).MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Updating Arc Object",() =>
                {
                    AddCenter();
                });
            };
            var btnAddAxis = new ApeEtoCustomButton("Add Axis");
            btnAddAxis.Children.ToList().ElementAt(0).MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Updating Arc Object",() =>
                {
                    AddAxis();
                });
            };

            itemsOnRow1.AddRange(new List<Control>() { { btnSetCenter }, { btnAddCenter } });
            // An empty label fills the left cell so that Add Axis sits in the right column, under
            // Add Center.
            itemsOnRow2.AddRange(new List<Control>() { { new Label() }, { btnAddAxis } });

            ExpandLayout(TableLayoutFuncitons, itemsOnRow1, itemsOnRow2);

            // The transform group gets the object found at construction and reads it again from
            // the document when it arrays it.
            EtoCreateArrayGroup tableLayoutTransform = new EtoCreateArrayGroup(RhinoObjID, RhinoObj);

            stackLayout.Items.Add(GetTitledBrickBorderLayout(TableLayoutProperties, "Properties"));
            stackLayout.Items.Add(GetTitledBrickBorderLayout(TableLayoutFuncitons, "Functions"));
            stackLayout.Items.Add(GetTitledBrickBorderLayout(tableLayoutTransform, "Transform"));

            return stackLayout;
        }
        /// <summary>
        /// Parses the string and moves only the plane's origin; orientation, radius and sweep angle
        /// are kept. A parse failure is swallowed, which leaves the arc unchanged while the
        /// property already holds the new text.
        /// </summary>
        private void CentroidCoordinateArcUpdate(string newCoordinate)
        {
            try
            {
                List<Point3d> pts = GeometryOps.stringToPts(new List<string> { { newCoordinate } });
                var p = Value[0].Plane;
                p.Origin = pts[0];
                Arc arc = new Arc(p, Value[0].Radius, Value[0].Angle);
                Value = new List<Arc>() { { arc } };
            }
            catch
            {
            }
        }

        /// <summary>
        /// The sweep angle is kept, so the length scales with the radius: at π/2 radians, radius 2
        /// gives a length of π and radius 4 gives 2π.
        /// </summary>
        private void RadiusArcUpdate(double newRadius)
        {
            try
            {
                Arc arc = new Arc(Value[0].Plane, newRadius, Value[0].Angle);
                Value = new List<Arc>() { { arc } };
            }
            catch
            {
            }
        }

        /// <summary>
        /// The sweep angle in radians is the length divided by the radius; radius 2 and length
        /// 3.1416 give 1.5708, a quarter turn.
        /// </summary>
        private void LengthArcUpdate(double newLength)
        {
            try
            {
                double rad = newLength / Value[0].Radius;
                Arc arc = new Arc(Value[0].Plane, Value[0].Radius, rad);
                Value = new List<Arc>() { { arc } };
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rotates the document object about the arc's center around the world Z axis by half the
        /// entered degrees, so entering 90 turns it 45°. Transform deletes the original and returns
        /// the new id, or Guid.Empty on failure.
        /// </summary>
        private void RotationAngleArcUpdate(double rotate)
        {
            uint record = RhinoDoc.ActiveDoc.BeginUndoRecord("Rotate Arc");
            try
            {
                Transform xform = Transform.Rotation(RhinoMath.ToRadians(rotate / 2), Value[0].Center);
                var id = RhinoDoc.ActiveDoc.Objects.Transform(RhinoObjID, xform, true);
                if (id != Guid.Empty)
                    UpdateBrickValue(id);
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
            }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(record);
            }
        }

        /// <summary>
        /// pt starts at the origin, which is a valid point, so only the success flag tells a pick
        /// from no pick.
        /// </summary>
        private void SetCenter()
        {
            Point3d pt = new Point3d();
            bool success = false;
            try
            {
                pt = GeometryOps.GHInputGetPoint(new Point3d(0.0, 0.0, 0.0), out success)[0];
            }
            catch
            {
                RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
            }
            try
            {
                if (pt.IsValid && success != false)
                {
                    var p = Value[0].Plane;
                    p.Origin = pt;
                    Arc arc = new Arc(p, Value[0].Radius, Value[0].Angle);
                    Value = new List<Arc>() { { arc } };
                }
                else
                {
                    RhinoApp.WriteLine(PromptMessages.etoErrors_NoSelectionGetGeometry);
                }
            }
            catch { }

        }

        /// <summary>
        /// The added point is a separate object and does not follow the arc when the arc moves.
        /// </summary>
        private void AddCenter()
        {
            try
            {
                RhinoDoc.ActiveDoc.Objects.AddPoint(Value[0].Center);
            }
            catch
            {
            }
        }

        private void AddAxis()
        {
            try
            {
                Vector3d vec = Value[0].Plane.Normal;
                vec.Unitize();
                vec = vec * Value[0].Radius;
                Line axis = new Line(Value[0].Center, vec);
                var id = RhinoDoc.ActiveDoc.Objects.AddLine(axis);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {
            }

        }

        /// <summary>
        /// Expects the object at id to hold an ArcCurve. Setting Value triggers the replace
        /// handler, which writes that arc back under RhinoObjID.
        /// </summary>
        private void UpdateBrickValue(Guid id)
        {
            var attributes = RhinoObj.Attributes.Duplicate();
            var rhinoInstance = RhinoDoc.ActiveDoc.Objects.FindId(id);
            var arc = rhinoInstance.Geometry as ArcCurve;
            Value = new List<Arc>() { { arc.Arc } };
        }

        /// <summary>
        /// A valid arc replaces the object and reselects it. An invalid one leaves the document
        /// unchanged, reselects only this object and prints a message.
        /// </summary>
        private void ReplaceArc(Guid id, Arc newArc)
        {
            if (newArc.IsValid)
            {
                RhinoDoc.ActiveDoc.Objects.Replace(id, newArc);
                RhinoDoc.ActiveDoc.Objects.Select(id, true);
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
