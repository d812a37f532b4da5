/*
 * Builds a panel that copies one document object into a rectangular 3D grid. Six bound numeric
 * fields hold the counts and spacings per axis, and each setter also stores its value in the
 * shared singleton, so the next panel starts from it. Each spacing starts as the larger of the
 * stored value and the object's rounded bounding-box size. The Create Array button is wired once,
 * at construction, to a point version or a geometry version. Both versions build the X row, extend
 * each member along Y and then everything along Z, inside one undo record, and never add a copy at
 * the original position.
 */
using Eto.Forms;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.UI
{
    public class EtoCreateArrayGroup : Panel, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for each changed count or spacing, with the property name that the setter passes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private Rhino.DocObjects.RhinoObject rhinoObject { get; set; }
        private Guid rhinoObjectId { get; set; }

        /// <summary>
        /// The setters pass names explicitly, so the caller-name default is not relied on.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Counts start from the singleton, so a new panel shows the last counts entered.
        /// </summary>
        private int tempNumX { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArray_X;

        public int NumX
        {
            get { return tempNumX; }
            set
            {
                if (tempNumX != value)
                {
                    tempNumX = value;
                    OnPropertyChanged("NumX");
                    RhiObjVMSingleton.GetInstance().vanillaArray_X = value;
                }
            }
        }

        private int tempNumY { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArray_Y;

        public int NumY
        {
            get { return tempNumY; }
            set
            {
                if (tempNumY != value)
                {
                    tempNumY = value;
                    OnPropertyChanged("NumY");
                    RhiObjVMSingleton.GetInstance().vanillaArray_Y = value;
                }
            }
        }

        private int tempNumZ { get; set; } = RhiObjVMSingleton.GetInstance().vanillaArray_Z;

        public int NumZ
        {
            get { return tempNumZ; }
            set
            {
                if (tempNumZ != value)
                {
                    tempNumZ = value;
                    OnPropertyChanged("NumZ");
                    RhiObjVMSingleton.GetInstance().vanillaArray_Z = value;
                }
            }
        }

        /// <summary>
        /// The spacing fields have no initializer; the constructor sets them through the public
        /// setters, which also writes them to the singleton.
        /// </summary>
        private double tempNumXDistance;

        public double NumXDistance
        {
            get { return tempNumXDistance; }
            set
            {
                if (tempNumXDistance != value)
                {
                    tempNumXDistance = value;
                    OnPropertyChanged("NumXDistance");
                    RhiObjVMSingleton.GetInstance().vanillaArray_Xdistance = value;
                }

            }
        }

        private double tempNumYDistance;

        public double NumYDistance
        {
            get { return tempNumYDistance; }
            set
            {
                if (tempNumYDistance != value)
                {
                    tempNumYDistance = value;
                    OnPropertyChanged("NumYDistance");
                    RhiObjVMSingleton.GetInstance().vanillaArray_Ydistance = value;
                }

            }
        }

        private double tempNumZDistance;

        public double NumZDistance
        {
            get { return tempNumZDistance; }
            set
            {
                if (tempNumZDistance != value)
                {
                    tempNumZDistance = value;
                    OnPropertyChanged("NumZDistance");
                    RhiObjVMSingleton.GetInstance().vanillaArray_Zdistance = value;
                }

            }
        }

        private ApeEtoCustomLabelExpanded NumXLabel { get; set; } = new ApeEtoCustomLabelExpanded("Number in X");
        private ApeEtoCustomLabelExpanded NumYLabel { get; set; } = new ApeEtoCustomLabelExpanded("Number in Y");
        private ApeEtoCustomLabelExpanded NumZLabel { get; set; } = new ApeEtoCustomLabelExpanded("Number in Z");

        private ApeEtoCustomLabelExpanded NumXDistanceLabel { get; set; } = new ApeEtoCustomLabelExpanded("Distance in X");
        private ApeEtoCustomLabelExpanded NumYDistanceLabel { get; set; } = new ApeEtoCustomLabelExpanded("Distance in Y");
        private ApeEtoCustomLabelExpanded NumZDistanceLabel { get; set; } = new ApeEtoCustomLabelExpanded("Distance in Z");

        private ApeEtoCustomButton ButtonCreateArray { get; set; } = new ApeEtoCustomButton("Create Array");

        public EtoCreateArrayGroup(Guid ID, Rhino.DocObjects.RhinoObject rhiObject)
        {
            rhinoObject = rhiObject;
            rhinoObjectId = ID;
            // Uses a world-aligned bounding box of the geometry as found at construction.
            var bb = rhinoObject.Geometry.GetBoundingBox(true);

            ApeEtoCustomNumericTBBoundInteger NumXTextBox = new ApeEtoCustomNumericTBBoundInteger(this, GetType().GetProperty("NumX"));
            ApeEtoCustomNumericTBBoundInteger NumYTextBox = new ApeEtoCustomNumericTBBoundInteger(this, GetType().GetProperty("NumY"));
            ApeEtoCustomNumericTBBoundInteger NumZTextBox = new ApeEtoCustomNumericTBBoundInteger(this, GetType().GetProperty("NumZ"));

            ApeEtoCustomNumericTBBound NumXDistanceTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("NumXDistance"));
            ApeEtoCustomNumericTBBound NumYDistanceTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("NumYDistance"));
            ApeEtoCustomNumericTBBound NumZDistanceTextBox = new ApeEtoCustomNumericTBBound(this, GetType().GetProperty("NumZDistance"));

            // Example: a stored 0 and an object 12.4 units wide give 12; a stored 20 gives 20. The
            // setter stores the result, so across panels the spacing only grows until the user
            // types a smaller one.
            NumXDistance = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Xdistance, Math.Round(new Rhino.Geometry.Box(bb).X.Length));
            NumYDistance = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Ydistance, Math.Round(new Rhino.Geometry.Box(bb).Y.Length));
            NumZDistance = Math.Max(RhiObjVMSingleton.GetInstance().vanillaArray_Zdistance,Math.Round(new Rhino.Geometry.Box(bb).Z.Length));

            // The geometry type is checked once here; the handler stays the same even if the
            // object later changes type.
            if ((rhinoObject.Geometry as Rhino.Geometry.Point) != null)
            {
                ButtonCreateArray.Children.ToList().ElementAt(0).MouseDown += CreatePointArray;
            }
            else
            {
                ButtonCreateArray.Children.ToList().ElementAt(0).MouseDown += CreateArrayObject;
            }

            // Content goes in rows 0 to 6, and the loop below gives those seven rows a scale so
            // they share the height.
            TableLayout t = new TableLayout(2, 9);

            t.Add(NumXLabel, 0, 0);
            t.Add(NumXTextBox, 1, 0);
            t.Add(NumYLabel, 0, 1);
            t.Add(NumYTextBox, 1, 1);
            t.Add(NumZLabel, 0, 2);
            t.Add(NumZTextBox, 1, 2);
            t.Add(NumXDistanceLabel, 0, 3);
            t.Add(NumXDistanceTextBox, 1, 3);
            t.Add(NumYDistanceLabel, 0, 4);
            t.Add(NumYDistanceTextBox, 1, 4);
            t.Add(NumZDistanceLabel, 0, 5);
            t.Add(NumZDistanceTextBox, 1, 5);
            // The empty left cell puts the button in the right column, under the text boxes.
            t.Add(null, 0, 6);
            t.Add(ButtonCreateArray, 1, 6);
            t.SetColumnScale(0);
            t.SetColumnScale(1);

            for (int i = 0; i < 7; i++)
            {
                t.SetRowScale(i);
            }

            Content = t;
        }

        /// <summary>
        /// The undo record is opened before the counts are checked, so every exit path closes it in
        /// finally.
        /// </summary>
        private void CreatePointArray(object o, EventArgs e)
        {
            uint record = Rhino.RhinoDoc.ActiveDoc.BeginUndoRecord("Create Array");
            // The object is read again from the document, so an edit made since the panel was
            // built is arrayed.
            rhinoObject = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(rhinoObjectId) ?? rhinoObject;
            // The cast expects the object to still be a point.
            Point3d locationXStart = (rhinoObject.Geometry as Rhino.Geometry.Point).Location;
            try
            {
                // Any count of zero or less adds nothing and only prints a message.
                if (NumX > 0 && NumY > 0 && NumZ > 0)
                {
                    double x = 0;

                    List<Point3d> geometriesFirstRow = new List<Point3d>();

                    for (int i = 0; i < NumX; i++)
                    {
                        Point3d po = new Point3d(locationXStart.X + x, locationXStart.Y, locationXStart.Z);
                        x += NumXDistance;
                        geometriesFirstRow.Add(po);
                        // Index 0 is the original position, which already exists; it is kept in
                        // the list as a seed for the Y and Z copies but not added. For counts 3, 2
                        // and 2 this adds 2 points here, 3 in the Y pass and 6 in the Z pass: 11
                        // in all, one less than 3×2×2.
                        if (i != 0)
                            Rhino.RhinoDoc.ActiveDoc.Objects.AddPoint(po);
                    }

                    List<Point3d> geometriesSecondRow = new List<Point3d>();

                    foreach (var item in geometriesFirstRow)
                    {
                        double y = NumYDistance;

                        // Starting at 1 with y set to one spacing skips each seed's own position.
                        for (int i = 1; i < NumY; i++)
                        {
                            Point3d po = new Point3d(item.X, item.Y + y, item.Z);
                            Rhino.RhinoDoc.ActiveDoc.Objects.AddPoint(po);
                            y += NumYDistance;
                            geometriesSecondRow.Add(po);
                        }
                    }

                    // The first row is appended after the Y copies, so the Z pass covers the seeds
                    // as well as their Y copies.
                    geometriesSecondRow.AddRange(geometriesFirstRow);

                    foreach (var item in geometriesSecondRow)
                    {
                        double z = NumZDistance;

                        for (int i = 1; i < NumZ; i++)
                        {
                            Point3d po = new Point3d(item.X, item.Y, item.Z + z);
                            Rhino.RhinoDoc.ActiveDoc.Objects.AddPoint(po);
                            z += NumZDistance;
                        }
                    }
                }
                else
                    Rhino.RhinoApp.WriteLine("Cannot Create Array");
            }
            catch
            {
            }
            finally
            {
                Rhino.RhinoDoc.ActiveDoc.EndUndoRecord(record);
            }
            // Focus and redraw run after the undo record is closed, even when the array failed.
            Rhino.RhinoApp.SetFocusToMainWindow();
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Same grid as the point version, built from duplicated geometry. The copies are added
        /// with no attributes passed, unlike Duplicate on the object.
        /// </summary>
        private void CreateArrayObject(object o, EventArgs e)
        {
            uint record = Rhino.RhinoDoc.ActiveDoc.BeginUndoRecord("Create Array");
            rhinoObject = Rhino.RhinoDoc.ActiveDoc.Objects.FindId(rhinoObjectId) ?? rhinoObject;
            try
            {
                if (NumX > 0 && NumY > 0 && NumZ > 0)
                {
                    double x = 0;

                    List<GeometryBase> geometriesFirstRow = new List<GeometryBase>();

                    for (int i = 0; i < NumX; i++)
                    {
                        // The i = 0 duplicate is only a template at the original position and is
                        // never added.
                        var dub = rhinoObject.DuplicateGeometry();
                        dub.Translate(new Vector3d(x, 0, 0));
                        x += NumXDistance;
                        geometriesFirstRow.Add(dub);
                        if (i != 0)
                            Rhino.RhinoDoc.ActiveDoc.Objects.Add(dub);
                    }

                    List<GeometryBase> geometriesSecondRow = new List<GeometryBase>();

                    foreach (var item in geometriesFirstRow)
                    {
                        double y = NumYDistance;

                        for (int i = 1; i < NumY; i++)
                        {
                            // Each copy is duplicated from its seed and shifted by the running
                            // offset, so the seed itself never moves.
                            var dub = item.Duplicate();
                            dub.Translate(new Vector3d(0, y, 0));
                            Rhino.RhinoDoc.ActiveDoc.Objects.Add(dub);
                            y += NumYDistance;
                            geometriesSecondRow.Add(dub);
                        }
                    }

                    geometriesSecondRow.AddRange(geometriesFirstRow);

                    foreach (var item in geometriesSecondRow)
                    {
                        double z = NumZDistance;

                        for (int i = 1; i < NumZ; i++)
                        {
                            var dub = item.Duplicate();
                            dub.Translate(new Vector3d(0, 0, z));
                            Rhino.RhinoDoc.ActiveDoc.Objects.Add(dub);
                            z += NumZDistance;
                        }
                    }
                }
                else
                    Rhino.RhinoApp.WriteLine("Cannot Create Array");
            }
            catch
            {
            }
            finally
            {
                Rhino.RhinoDoc.ActiveDoc.EndUndoRecord(record);
            }
            Rhino.RhinoApp.SetFocusToMainWindow();
            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
        }
    }
}
