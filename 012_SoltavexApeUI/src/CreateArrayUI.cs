/*
 * Builds a Rhino panel that copies one document object into a rectangular 3D grid. The constructor
 * fills the count and spacing boxes from values kept in RhiObjVMSingleton and writes edits back
 * there when a box loses focus or Enter is released. It also wires the Create Array button to the
 * point handler or the general handler, depending on the geometry type. Both handlers read the
 * boxes at click time and place copies along X, then along Y from each X copy, then along Z from
 * every XY copy. They wrap all additions in one undo record and then redraw the views.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.UI
{
    public class CreateArrayUI : Panel
    {
        private GeometryBase rhinoGeometry { get; set; }
        private RhinoObject rhinoObject { get; set; }

        /// <summary>
        /// Copy counts per axis, including the source object itself; a count of 1 on an axis adds
        /// nothing along that axis.
        /// </summary>
        private NumericMaskedTextBox<int> numX = new NumericMaskedTextBox<int>();
        private NumericMaskedTextBox<int> numY = new NumericMaskedTextBox<int>();
        private NumericMaskedTextBox<int> numZ = new NumericMaskedTextBox<int>();
        /// <summary>
        /// Spacing per axis between neighbouring copies; the handlers use whatever value is
        /// entered, including zero or negative values.
        /// </summary>
        private NumericMaskedTextBox<double> distX = new NumericMaskedTextBox<double>();
        private NumericMaskedTextBox<double> distY = new NumericMaskedTextBox<double>();
        private NumericMaskedTextBox<double> distZ = new NumericMaskedTextBox<double>();

        public CreateArrayUI(Guid ID, RhinoObject rhiObject)
        {
            rhinoObject = rhiObject;
            // Axis-aligned bounding box of the source, used below as a lower bound for the default
            // spacings.
            var geom = rhinoObject.Geometry.GetBoundingBox(true);

            TableLayout layout = new TableLayout();

            Control countLabelX = UIGeneralAssemblyMethods.GetLabelExpanded("Number in X", true);
            Control countLabelY = UIGeneralAssemblyMethods.GetLabelExpanded("Number in Y", true);
            Control countLabelZ = UIGeneralAssemblyMethods.GetLabelExpanded("Number in Z", true);


            // Counts come from the shared singleton, so a new panel starts with the last values
            // stored by any earlier panel.
            numX.Value = RhiObjVMSingleton.GetInstance().vanillaArray_X;
            numY.Value = RhiObjVMSingleton.GetInstance().vanillaArray_Y;
            numZ.Value = RhiObjVMSingleton.GetInstance().vanillaArray_Z;
            // Edits are saved to the singleton on focus loss, and again on Enter below; this
            // saving only affects what later panels show, because the click handlers read the
            // boxes directly.
            numX.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_X = numX.Value;
            };
            numY.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_Y = numY.Value;
            };
            numZ.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_Z = numZ.Value;
            };

            numX.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_X = numX.Value;
                }
            };
            numY.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_Y = numY.Value;
                }
            };
            numZ.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_Z = numZ.Value;
                }
            };

            Control distLabelX = UIGeneralAssemblyMethods.GetLabelExpanded("Distance in X", true);
            Control distLabelY = UIGeneralAssemblyMethods.GetLabelExpanded("Distance in Y", true);
            Control distLabelZ = UIGeneralAssemblyMethods.GetLabelExpanded("Distance in Z", true);

            // Default spacing is the larger of the stored spacing and the rounded box size on that
            // axis: a stored 0 and a 4.6-wide box give 5. A point's box has zero size, so a point
            // keeps the stored value.
            distX.Value = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Xdistance, Math.Round(new Box(geom).X.Length));
            distY.Value = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Ydistance, Math.Round(new Box(geom).Y.Length));
            distZ.Value = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Zdistance, Math.Round(new Box(geom).Z.Length));

            distX.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_Xdistance = distX.Value;
            };
            distY.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_Ydistance = distY.Value;
            };
            distZ.LostFocus += (o, e) =>
            {
                RhiObjVMSingleton.GetInstance().vanillaArray_Zdistance = distZ.Value;
            };

            distX.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_Xdistance = distX.Value;
                }
            };
            distY.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_Ydistance = distY.Value;
                }
            };
            distZ.KeyUp += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    RhiObjVMSingleton.GetInstance().vanillaArray_Zdistance = distZ.Value;
                }
            };

            Button button = UIGeneralAssemblyMethods.GetButton("Create Array", true);

            // The handler is chosen once, here: points get a path that adds Point3d coordinates,
            // and all other geometry is duplicated and translated.
            if (rhinoObject.Geometry is Point)
            {
                button.Click += CreatePointArray;
            }
            else
            {
                button.Click += CreateArrayObject;
            }

            // Each row pairs an axis count with its spacing; the last row puts the button in the
            // fourth cell and leaves the first three empty.
            TableLayout firstRow = UIGeneralAssemblyMethods.GetResponsiveRow(countLabelX, numX, distLabelX, distX);
            TableLayout secondRow = UIGeneralAssemblyMethods.GetResponsiveRow(countLabelY, numY, distLabelY, distY);
            TableLayout thirdRow = UIGeneralAssemblyMethods.GetResponsiveRow(countLabelZ, numZ, distLabelZ, distZ);
            TableLayout fourthRow = UIGeneralAssemblyMethods.GetResponsiveRow(null, null, null, button);

            layout.Rows.Add(firstRow);
            layout.Rows.Add(secondRow);
            layout.Rows.Add(thirdRow);
            layout.Rows.Add(fourthRow);
            layout.Rows.Add(new Label() { Height = 10 });

            Content = layout;
        }


        /// <summary>
        /// Creates an Array from a Rhino Point.
        /// </summary>
        private void CreatePointArray(object o, EventArgs e)
        {
            // The undo record opens before any addition and is closed in finally, so one Undo
            // covers every point added by this click, even when an exception is thrown.
            uint undoRecordSn = RhinoDoc.ActiveDoc.BeginUndoRecord("Create Array");
            Point3d point = ((rhinoObject.Geometry as Point).Location);

            try
            {
                List<Point3d> frontpoints = new List<Point3d>();

                // A count of zero or less on any axis cancels the whole array; the distances have
                // no such check.
                if (numX.Value > 0 && numY.Value > 0 && numZ.Value > 0)
                {
                    // X pass: i = 0 lands on the source point and is kept only as a seed for the
                    // later passes, so the document gets numX − 1 new points.
                    double movX = 0;
                    for (int i = 0; i < numX.Value; i++)
                    {
                        Point3d transformedPoint = new Point3d(point.X + movX, point.Y, point.Z);
                        movX += distX.Value;
                        frontpoints.Add(transformedPoint);

                        if (i != 0)
                        {
                            RhinoDoc.ActiveDoc.Objects.AddPoint(transformedPoint);
                        }
                    }

                    // Y pass: each X position gets numY − 1 copies at distY, 2·distY and so on; at
                    // first only these new points go into bufferpoints.
                    List<Point3d> bufferpoints = new List<Point3d>();
                    foreach (Point3d item in frontpoints)
                    {
                        double movY = distY.Value;

                        for (int i = 1; i < numY.Value; i++)
                        {

                                Point3d temptransformedPoint = new Point3d(item.X, item.Y + movY, item.Z);
                            RhinoDoc.ActiveDoc.Objects.AddPoint(temptransformedPoint);
                            movY += distY.Value;
                            bufferpoints.Add(temptransformedPoint);
                        }
                    }

                    // Appending the X row makes bufferpoints the full XY layer of numX·numY
                    // points, and the Z pass stacks each of them. For example, counts 3, 2 and 2
                    // add 2 + 3 + 6 = 11 points, which gives a 12-point grid together with the
                    // source.
                    bufferpoints.AddRange(frontpoints);

                    foreach (Point3d item in bufferpoints)
                    {
                        double movZ = distZ.Value;

                        for (int i = 1; i < numZ.Value; i++)
                        {

                                Point3d temptransformedPoint = new Point3d(item.X, item.Y, item.Z + movZ);
                            RhinoDoc.ActiveDoc.Objects.AddPoint(temptransformedPoint);

                            movZ += distZ.Value;
                        }
                    }
                }
                else
                {
                    // Only a command-line message is written; nothing is added, and the undo
                    // record still closes in finally.
                    RhinoApp.WriteLine("Cannot Create Array");
                }
            }
            catch
            {

            }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undoRecordSn);
            }

            // Focus goes back to the main Rhino window, and the redraw makes the new objects
            // visible.
            RhinoApp.SetFocusToMainWindow();
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Creates an Array from a Rhino object.
        /// </summary>
        private void CreateArrayObject(object o, EventArgs e)
        {
            // Same three-pass grid as the point handler, but each cell holds a duplicate of the
            // object's geometry moved by a translation.
            uint undoRecordSn = RhinoDoc.ActiveDoc.BeginUndoRecord("Create Array");
            try
            {
                if (numX.Value > 0 && numY.Value > 0 && numZ.Value > 0)
                {
                    List<GeometryBase> frontUnits = new List<GeometryBase>();

                    double movX = 0;
                    for (int i = 0; i < numX.Value; i++)
                    {
                        // Each X copy is a fresh duplicate, so translating it leaves the source
                        // unchanged; the i = 0 copy is never added and serves only as the template
                        // for the Y and Z passes.
                        GeometryBase baseGeom = rhinoObject.DuplicateGeometry();
                        baseGeom.Translate(new Vector3d(movX, 0, 0));

                        movX += distX.Value;

                        frontUnits.Add(baseGeom);


                        if (i != 0)
                        {
                            RhinoDoc.ActiveDoc.Objects.Add(baseGeom);
                        }
                    }

                    List<GeometryBase> sideUnits = new List<GeometryBase>();

                    foreach (GeometryBase frontUnit in frontUnits)
                    {
                        double movY = distY.Value; ;
                        for (int i = 1; i < numY.Value; i++)
                        {
                            
                            // Duplicating the X copy instead of the source carries its X offset
                            // into the Y copy.
                            GeometryBase baseGeom = frontUnit.Duplicate();

                            baseGeom.Translate(new Vector3d(0, movY, 0));
                            RhinoDoc.ActiveDoc.Objects.Add(baseGeom);
                            movY += distY.Value;

                            sideUnits.Add(baseGeom);
                        }
                    }

                    // sideUnits now holds the full XY layer, including the unplaced offset-zero
                    // template at the source's position; the Z copies of that template form the
                    // column above the source.
                    sideUnits.AddRange(frontUnits);

                    foreach (GeometryBase sideUnit in sideUnits)
                    {
                        double movZ = distZ.Value; ;
                        for (int i = 1; i < numZ.Value; i++)
                        {
                            GeometryBase baseGeom = sideUnit.Duplicate();

                            baseGeom.Translate(new Vector3d(0, 0, movZ));
                            RhinoDoc.ActiveDoc.Objects.Add(baseGeom);
                            movZ += distZ.Value;
                        }
                    }
                }
                else
                {
                    RhinoApp.WriteLine("Cannot Create Array");
                }
            }
            catch
            {

            }
            finally
            {
                RhinoDoc.ActiveDoc.EndUndoRecord(undoRecordSn);
            }

            RhinoApp.SetFocusToMainWindow();
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
    }
}
