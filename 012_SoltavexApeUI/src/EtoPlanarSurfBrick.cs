/*
 * Builds a brick panel for a list of Breps, and only the first Brep is ever read. In the
 * constructor, the first Brep's area, its trimmed state and its first face's centroid are turned
 * into strings and shown in a Properties table. Four Functions buttons flip the surface or add
 * derived geometry, and each runs inside WrapInUndo. The brick is tied to one document object
 * through RhinoObjID. When Value changes, the PropertyChanged handler swaps that object's geometry
 * for Value[0] in place, inside its own undo record, then selects it and redraws.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Display;
using Eto.Forms;
using Eto.Drawing;
using Soltavex.Ape.RhinoUtils;


namespace Soltavex.Ape.UI
{
    public class EtoPlanarSurfBrick : EtoBrickBase<List<Brep>>
    {
        // Fields
        #region

        private string _area;
        private string _isTrimmed;
        private string _centerCoordinates;

        public string Area
        {
            get { return _area; }  // This is where and how methods from the Value property can be called
            set
            {
                _area = value;
                OnPropertyChanged(nameof(Area));
            }
        }
        public string IsTrimmed
        {
            get { return _isTrimmed; }  // This is where and how methods from the Value property can be called
            set
            {
                _isTrimmed = value;
                OnPropertyChanged(nameof(IsTrimmed));
            }
        }
        public string CenterCoordinates
        {
            get { return _centerCoordinates; }  // This is where and how methods from the Value property can be called
            set
            {
                _centerCoordinates = value;
                OnPropertyChanged(nameof(CenterCoordinates));
            }
        }
        private bool suspendPropertyUpdate { get; set; } // Use this so changes to one of the parameter updates the others

        #endregion

        public EtoPlanarSurfBrick(List<Brep> planarSurfs, Guid ID)
        {
            // The constructor assigns currentValue rather than Value, and the handler is only
            // attached further down, so the first value is never written back to the document.
            currentValue = planarSurfs;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // The area is rounded to UIStyles.etoPanelRounding digits and covers the whole Brep,
            // but the centroid below is taken from Faces[0] only. On a Brep with several faces,
            // the two values describe different geometry.
            _area = Math.Round(AreaMassProperties.Compute(Value[0]).Area, UIStyles.etoPanelRounding).ToString();

            // The brep counts as trimmed unless its single face matches its underlying surface,
            // so a plain face with only its boundary trims shows as untrimmed.
            _isTrimmed = (!Value[0].IsSurface).ToString();
            _centerCoordinates = UIStringOperations.GetCoordinateString(AreaMassProperties.Compute(Value[0].Faces[0]).Centroid);

            Content = GetQuickEditLayout();

            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(Value))
                {
                    // An invalid Brep never reaches the document; it only produces a console
                    // message.
                    if (Value[0].IsValid)
                    {
                        uint uiSerialNumber = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating PlanarSurf Object");
                        try
                        {
                            //we need to preserve the objectid before updating the curve
                            //        because once it has been updated it no longer refers to the
                            //        original curve object, but rather to the updated copy.                    
                            var oldRhinoObject = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID);
                            // Replace keeps the object's id, so RhinoObjID stays valid and the
                            // same id can be selected right after.
                            RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(oldRhinoObject), Value[0]);
                            RhinoDoc.ActiveDoc.Objects.Select(RhinoObjID);
                        }
                        catch
                        {

                        }
                        finally
                        {
                            // This runs even when the replace throws, so the undo record is always
                            // closed, focus goes back to the main window and the views are
                            // redrawn.
                            RhinoDoc.ActiveDoc.EndUndoRecord(uiSerialNumber);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else RhinoApp.WriteLine("Entered invalid value.");
                }
            };
            ApplyBrickStyles(this);
        }

        // Layout
        #region

        private Control GetQuickEditLayout()
        {
            StackLayout sl = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            // GetType() resolves to the runtime type, so the row count follows the number of
            // public properties found by reflection, plus one.
            var borderLayout = new TableLayout(2, GetType().GetProperties().Length + 1);

            borderLayout.SetColumnScale(0, true); borderLayout.SetColumnScale(1, true);

            #region Set-up
            List<Control> labels;
            List<Control> tb;
            // These three lists are index-aligned: property name, label text and current value for
            // each row. Adding a field means adding one entry at the same position in all three.
            List<string> strGuide = new List<string> { nameof(this.Area), nameof(this.IsTrimmed), nameof(this.CenterCoordinates) };
            List<string> strGuideValues = new List<string> { PromptMessages.etoPropSurfaceArea, "Is Trimmed", PromptMessages.etoPropCircleCentroid };
            List<string> strGuideParam = new List<string> { this.Area, IsTrimmed, CenterCoordinates };
            GetBrickLayoutDisplayComponentLists(this, strGuideValues, strGuideParam, strGuide, out labels, out tb);

            ExpandLayout(borderLayout, labels, tb);
            #endregion

            //Now quick edit menu
            TableLayout qe_tl = new TableLayout(2, 12);
            qe_tl.SetColumnScale(0, true); qe_tl.SetColumnScale(1, true);

            #region extrustion quick edit menu

            List<Control> qe_labels = new List<Control>();
            List<Control> qe_tb = new List<Control>();

            // Flip
            var flipSurfaceButton = new ApeEtoCustomButton("Flip");
            // The MouseDown handler is hooked on the button's first child, so the custom button
            // must have at least one child control.
            flipSurfaceButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Flip", () => FlipSurface()); // FlipSurface
            };

            // DuplicateBorder
            var duplicateBorderButton = new ApeEtoCustomButton("Dub Border");
            duplicateBorderButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Dub Border", () => DuplicateBorder()); // DuplicateBorder
            };

            // Add center point
            var addCenterPointButton = new ApeEtoCustomButton("Add CenterPoint");
            addCenterPointButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add CenterPoint", () => AddCenterPoint());
            };

            // Add centerline
            var addCenterLineButton = new ApeEtoCustomButton("Add Axis");
            addCenterLineButton.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", () => AddAxisLine());
            };

            // TABLE 1
            // Add to respecting lists
            qe_labels.AddRange(new List<Control> { flipSurfaceButton, duplicateBorderButton });
            // Controls at the same index in qe_labels and qe_tb are passed to ExpandLayout
            // together.
            qe_tb.AddRange(new List<Control> { addCenterPointButton, addCenterLineButton });

            // Add rows to layout
            ExpandLayout(qe_tl, qe_labels, qe_tb);
            #endregion

            // Force into main
            sl.Items.Add(GetTitledBrickBorderLayout(borderLayout, "Properties"));
            sl.Items.Add(GetTitledBrickBorderLayout(qe_tl, "Functions"));


            return sl;
        }
        #endregion

        // Quick edit options
        #region

        private void DuplicateBorder()
        {
            try
            {
                // Only the outer loop of the first face is copied, so holes are not duplicated.
                RhinoDoc.ActiveDoc.Objects.AddCurve(Value[0].Faces[0].OuterLoop.To3dCurve());
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        private void AddCenterPoint()
        {
            try
            {
                var center = AreaMassProperties.Compute(Value[0].Faces[0]).Centroid;
                RhinoDoc.ActiveDoc.Objects.AddPoint(center);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        private void AddAxisLine()
        {
            try
            {
                var dimension = Value[0].GetBoundingBox(false);
                var bboxCorners = dimension.GetCorners();
                // This relies on RhinoCommon's corner order: corner 0 is the minimum, 1 lies along
                // +X and 2 along +X+Y. So these two distances are the box's X and Y extents.
                var bboxX = bboxCorners[0].DistanceTo(bboxCorners[1]); // xaxis
                var bboxY = bboxCorners[1].DistanceTo(bboxCorners[2]); // yaxis

                // Get the plane normal
                Value[0].Faces[0].TryGetPlane(out var plane);
                // TryGetPlane's result is not checked, so this uses whatever plane it returned.
                var normal = plane.Normal; normal.Unitize();

                // The axis length is the shorter of the X and Y extents. For example, a 10 by 4
                // face lying in the XY plane has normal (0,0,1), which becomes (0,0,4).
                if (bboxX < bboxY) normal = normal * bboxX;
                else normal = normal * bboxY;

                var centerPt = AreaMassProperties.Compute(Value[0].Faces[0]).Centroid;

                // This Line constructor takes a start point and a direction vector, so the line
                // starts at the centroid and runs along the scaled normal.
                RhinoDoc.ActiveDoc.Objects.AddLine(new Line(centerPt, normal));
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        private void FlipSurface()
        {
            try
            {
                // Flip changes Value[0] in place and does not assign Value, so the document object
                // is replaced here directly through its id.
                Value[0].Flip();
                RhinoDoc.ActiveDoc.Objects.Replace(new ObjRef(RhinoObjID), Value[0]);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        #endregion

        private void UpdateBrickValue(Guid id)
        {
            // The as-cast yields null when the object's geometry is not a Brep. Assigning Value,
            // rather than currentValue as the constructor does, goes through the property setter.
            var surface = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Brep;
            Value = new List<Brep> { surface };
        }
    }

}
