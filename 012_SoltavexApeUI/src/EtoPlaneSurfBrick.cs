namespace Soltavex.Ape.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Eto.Drawing;
    using Eto.Forms;
    using Rhino;
    using Rhino.DocObjects;
    using Rhino.FileIO;
    using Rhino.Geometry;
    using Rhino.Runtime;

    /// <summary>
    /// Custom class for a planar surface Brick.
    /// </summary>
    public class EtoPlaneSurfBrick : EtoBrickBase<List<Brep>>
    {
        private string _area;
        private string _width;
        private string _length;
        private string _isPlanar;
        private string _centerCoordinates;

        /// <summary>
        /// Gets or sets surface area.
        /// </summary>
        public string Area
        {
            get
            {
                return _area;
            }

            set
            {
                _area = value;
                OnPropertyChanged(nameof(Area));
            }
        }

        /// <summary>
        /// Gets or sets surface width.
        /// </summary>
        public string SurfaceWidth
        {
            get
            {
                return _width;
            }

            set
            {
                _width = value;
                OnPropertyChanged(nameof(SurfaceWidth));
            }
        }

        /// <summary>
        /// Gets or sets surface length.
        /// </summary>
        public string SurfaceLength
        {
            get
            {
                return _length;
            }

            set
            {
                _length = value;
                OnPropertyChanged(nameof(SurfaceLength));
            }
        }

        /// <summary>
        /// Gets or sets whether the surface is planar.
        /// </summary>
        public string IsPlanar
        {
            get
            {
                return _isPlanar;
            }

            set
            {
                _isPlanar = value;
                OnPropertyChanged(nameof(IsPlanar));
            }
        }

        /// <summary>
        /// Gets or sets coordinates of the surface centroid.
        /// </summary>
        public string CenterCoordinates
        {
            get
            {
                return _centerCoordinates;
            }

            set
            {
                _centerCoordinates = value;
                OnPropertyChanged(nameof(CenterCoordinates));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EtoPlaneSurfBrick"/> class.
        /// </summary>
        /// <param name="planeSurfs">Plane surfaces to build from.</param>
        /// <param name="ID">RhinoObjID</param>
        public EtoPlaneSurfBrick(List<Brep> planeSurfs, Guid ID)
        {
            this.Value = planeSurfs;
            this.RhinoObjID = ID;
            // The constructor reads only Value[0] and its first face, so the list must hold at
            // least one Brep with at least one face. Area, planarity and centre are computed once
            // here and are not refreshed when Value changes later.
            this.RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);

            // Set Properties
            _area = Math.Round(AreaMassProperties.Compute(Value[0]).Area, UIStyles.etoPanelRounding).ToString();
            // Stored as the text of a bool, so the panel shows "True" or "False" rather than a
            // yes/no label.
            _isPlanar = Value[0].Faces[0].IsPlanar().ToString();
            // SetDimensions writes through the public setters and raises PropertyChanged, but the
            // Value handler ignores these names because it only reacts to "Value".
            SetDimensions();
            _centerCoordinates = UIStringOperations.GetCoordinateString(AreaMassProperties.Compute(Value[0].Faces[0]).Centroid);

            // The layout copies the current property strings into its rows, so the backing fields
            // must be filled before this call.
            this.Content = this.GetQuickEditLayout();

            // Property changed event handler.
            this.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    // An invalid Brep is reported on the command line and not written back, so the
                    // document keeps its previous geometry.
                    if (Value[0].IsValid)
                    {
                        // The replace and reselect are grouped in one undo record so a single undo
                        // restores the previous surface.
                        uint n = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating PlaneSurf Object");

                        try
                        {
                            RhinoObject rhinoSurf = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);

                            // The object is looked up again by ID rather than through the cached
                            // RhinoObj, because an earlier Replace may have swapped the document
                            // object.
                            RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(rhinoSurf), Value[0]);

                            // Toggle the selection of the newly replaced object so it gets recognized as part of the ape object.
                            RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID, true);
                            return;
                        }
                        catch
                        {
                            // Any failure in the replace is swallowed. The finally block still
                            // closes the undo record and redraws.
                            return;
                        }
                        finally
                        {
                            // This runs on every exit path. Without it the undo record begun above
                            // would stay open.
                            RhinoDoc.ActiveDoc.EndUndoRecord(n);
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

            ApplyBrickStyles(this);
        }

        /// <summary>
        /// Sets rectangle dimensions.
        /// </summary>
        private void SetDimensions()
        {
            // This assumes the outer loop is a polyline, such as a rectangle. If TryGetPolyline
            // fails, pl stays null and ToArray throws.
            Curve crv = this.Value[0].Faces[0].OuterLoop.To3dCurve();
            crv.TryGetPolyline(out var pl);
            Point3d[] pts = pl.ToArray();

            // The two edges leaving corner 1 are compared, and the longer becomes the length. For
            // example, edges of 4 and 2.5 give a length of 4 and a width of 2.5.
            if (pts[0].DistanceTo(pts[1]) > pts[1].DistanceTo(pts[2]))
            {
                SurfaceLength = Math.Round(pts[0].DistanceTo(pts[1]), UIStyles.etoPanelRounding).ToString();
                SurfaceWidth = Math.Round(pts[1].DistanceTo(pts[2]), UIStyles.etoPanelRounding).ToString();
            }
            else
            {
                SurfaceWidth = Math.Round(pts[0].DistanceTo(pts[1]), UIStyles.etoPanelRounding).ToString();
                SurfaceLength = Math.Round(pts[1].DistanceTo(pts[2]), UIStyles.etoPanelRounding).ToString();
            }
        }

        /// <summary>
        /// Gets the <see cref="Control"/> layout for the <see cref="EtoPlaneSurfBrick"/>.
        /// </summary>
        /// <returns><see cref="Control"/> to create.</returns>
        private Control GetQuickEditLayout()
        {
            // Root layout.
            StackLayout root = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
            };

            // Layout for properties.
            TableLayout rect = new TableLayout(2, this.GetType().GetProperties().Length + 1);
            rect.SetColumnScale(0, true);
            rect.SetColumnScale(1, true);

            List<Control> displayText = new List<Control>();
            List<Control> props = new List<Control>();
            // propertyNames, labels and propValues are matched by index, so all three lists must
            // keep the same order and count.
            List<string> propertyNames = new List<string>()
            {
                nameof(Area),
                nameof(SurfaceWidth),
                nameof(SurfaceLength),
                nameof(IsPlanar),
                nameof(CenterCoordinates),
            };

            List<string> labels = new List<string>()
            {
                PromptMessages.etoPropSurfaceArea,
                PromptMessages.etoPropRectWidth,
                PromptMessages.etoPropLineLength,
                PromptMessages.etoPropSurfaceIsPlanar,
                PromptMessages.etoPropCircleCentroid,
            };

            List<string> propValues = new List<string>()
            {
                this.Area,
                this.SurfaceWidth,
                this.SurfaceLength,
                this.IsPlanar,
                this.CenterCoordinates,
            };

            this.GetBrickLayoutDisplayComponentLists(this, labels, propValues, propertyNames, out displayText, out props);
            this.ExpandLayout(rect, displayText, props, 0);

            // Layout for Buttons
            TableLayout functions = new TableLayout(2, 12);
            functions.SetColumnScale(0, true);
            functions.SetColumnScale(1, true);

            List<Control> ctrls_1 = new List<Control>();
            List<Control> ctrls_2 = new List<Control>();

            ApeEtoCustomButton flip = new ApeEtoCustomButton("Flip");
            // Each button's inner child handles MouseDown directly, and each action runs inside
            // its own named undo record.
            flip.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(Rhino.RhinoDoc.ActiveDoc, "Flip", new Action(() => this.FlipSurface()));
            };

            ApeEtoCustomButton dupBorder = new ApeEtoCustomButton("Dub Border");
            dupBorder.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(Rhino.RhinoDoc.ActiveDoc, "Dub Border", new Action(() => this.DuplicateBorder()));
            };

            ApeEtoCustomButton addCenterPoint = new ApeEtoCustomButton("Add CenterPoint");
            addCenterPoint.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(Rhino.RhinoDoc.ActiveDoc, "Add CenterPoint", new Action(() => this.AddCenterPoint()));
            };

            ApeEtoCustomButton addAxis = new ApeEtoCustomButton("Add Axis");
            addAxis.Children.ToList()[0].MouseDown += (object o, MouseEventArgs e) =>
            {
                WrapInUndo(Rhino.RhinoDoc.ActiveDoc, "Add Axis", new Action(() => this.AddAxisLine()));
            };

            ctrls_1.AddRange(new List<Control>
            {
                flip,
                dupBorder,
            });

            ctrls_2.AddRange(new List<Control>
            {
                addCenterPoint,
                addAxis,
            });

            this.ExpandLayout(functions, ctrls_1, ctrls_2, 0);

            root.Items.Add(this.GetTitledBrickBorderLayout(rect, "Properties"));
            root.Items.Add(this.GetTitledBrickBorderLayout(functions, "Functions"));
            root.Items.Add(this.GetTitledBrickBorderLayout(new EtoCreateArrayGroup(this.RhinoObjID, this.RhinoObj), "Transform"));

            return root;
        }

        /// <summary>
        /// Method that duplicates the Rectangle border for a plane. 
        /// Follows Rhino behavior for re-adding a dup curve to the document.
        /// </summary>
        /// <remarks>This method has to re-get the Updated Rectangle due to switching from partial edit to total.</remarks>
        private void DuplicateBorder()
        {
            // Recalculate ALL parameters. Cant do this in total edit. 
            this.UpdateBrickValue(this.RhinoObjID);

            RhinoDoc.ActiveDoc.Objects.AddCurve(this.Value[0].Faces[0].OuterLoop.To3dCurve());

            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Method that adds a CenterPoint to the Surface Brep.
        /// </summary>
        /// <remarks>This method has to re-get the Updated Rectangle due to switching from partial edit to total.</remarks>
        private void AddCenterPoint()
        {
            // Recalculate ALL parameters. Cant do this in total edit. 
            this.UpdateBrickValue(this.RhinoObjID);

            Point3d pt = AreaMassProperties.Compute(Value[0].Faces[0]).Centroid;

            RhinoDoc.ActiveDoc.Objects.AddPoint(pt);

            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Adds the shortest axislines for the surface.
        /// </summary>
        private void AddAxisLine()
        {
            // Recalculate ALL parameters. Cant do this in total edit. 
            this.UpdateBrickValue(this.RhinoObjID);

            BoundingBox bounds = this.Value[0].GetBoundingBox(false);
            Point3d[] corners = bounds.GetCorners();
            // These two lengths are axis-aligned box edges, not the surface's own edges, so for a
            // rotated surface they differ from the width and length.
            double side1 = corners[0].DistanceTo(corners[1]);
            double side2 = corners[1].DistanceTo(corners[2]);
            double side3 = corners[0].DistanceTo(corners[4]);
            if (side1 < RhinoMath.ZeroTolerance)
            {
                side1 = side3;
            }

            if (side2 < RhinoMath.ZeroTolerance)
            {
                side2 = side3;
            }

            Plane plane;
            // The return value is ignored. If the face is not planar, plane keeps its default
            // value and the line direction is not the surface normal.
            Value[0].Faces[0].TryGetPlane(out plane);
            Vector3d vec = plane.Normal;
            vec.Unitize();

            // The line length is the shorter box side. For example, a 4 by 2.5 surface in the XY
            // plane gives a normal line 2.5 long, starting at the centroid.
            if (side1 < side2)
            {
                vec *= side1;
            }
            else
            {
                vec *= side2;
            }

            Point3d centroid = AreaMassProperties.Compute(Value[0].Faces[0]).Centroid;

            Line line = new Line(centroid, vec);

            RhinoDoc.ActiveDoc.Objects.AddLine(line);

            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Method that flips the Plane Surface.
        /// </summary>
        private void FlipSurface()
        {
            // This reloads the Brep from the document, like the other actions, and flips it in place.
            this.UpdateBrickValue(this.RhinoObjID);
            this.Value[0].Flip();

            // Replace the Surface.
            RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(this.RhinoObjID), this.Value[0]);
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Helper method that reassigns Value parameter depending on situation. 
        /// </summary>
        /// <param name="id">Id of RhinoObject</param>
        private void UpdateBrickValue(Guid id)
        {
            // The duplicated attributes are discarded.
            this.RhinoObj.Attributes.Duplicate();
            // If the object is not a Brep, the cast yields null, and the later Value[0] member
            // calls throw.
            Brep planeSurf = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Brep;
            this.Value = new List<Brep>() { planeSurf };
        }
    }
}
