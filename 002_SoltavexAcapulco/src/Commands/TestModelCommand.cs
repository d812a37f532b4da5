using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Input;
using Rhino.UI;
using Rhino.Input.Custom;

namespace Soltavex.Acapulco.Commands
{
    /// <summary>
    /// Hidden command that adds sample geometry: a curve, a surface and a six-face mesh box.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class TestModelCommand : Command
    {
        public TestModelCommand()
        {
            Instance = this;
        }

        /// <summary>The only instance of the TestModelCommand command.</summary>
        public static TestModelCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "acTest";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            AddTestCurve(doc);

            AddNurbsCurve(doc);

            AddMeshBox(doc);

            return Result.Success;
        }

        /// <summary>
        /// Builds a 20-unit cube centred at the origin as six separate quad meshes, each a
        /// different colour, all in one group.
        /// </summary>
        private void AddMeshBox(RhinoDoc doc)
        {
            // Array of Mesh Box Corners
            Point3d[] corners = new Point3d[8];
            corners[0] = new Point3d(10.0, 10.0, 10.0);
            corners[1] = new Point3d(10.0, 10.0, -10.0);
            corners[2] = new Point3d(10.0, -10.0, 10.0);
            corners[3] = new Point3d(10.0, -10.0, -10.0);
            corners[4] = new Point3d(-10.0, 10.0, 10.0);
            corners[5] = new Point3d(-10.0, 10.0, -10.0);
            corners[6] = new Point3d(-10.0, -10.0, 10.0);
            corners[7] = new Point3d(-10.0, -10.0, -10.0);
            // Array that has indices of the vertices for each face
            int[,] faceVertexIndices = new int[6, 4] {
              {0,1,5,4}, {0,4,6,2}, {0,2,3,1}, {7,3,2,6}, {7,6,4,5}, {7,5,1,3}
            };
            // Construct a Mesh Box manually
            Mesh[] cubeFaces = new Mesh[6];
            for (int i = 0; i < 6; i++)
            {
                Mesh mesh = new Mesh();
                for (int j = 0; j < 4; j++)
                {
                    mesh.Vertices.Add(corners[faceVertexIndices[i, j]]);
                }
                // 0-1-2-3 faces are quad while 0-1-2 faces are triangles
                mesh.Faces.AddFace(0, 1, 2, 3);
                mesh.FaceNormals.ComputeFaceNormals();
                mesh.Normals.ComputeNormals();
                // Compact drops unused data from the face mesh before it is added.
                mesh.Compact();
                cubeFaces[i] = mesh; //Add to Array
            }
            System.Drawing.Color[] rainBowColors = { System.Drawing.Color.Red, System.Drawing.Color.Orange, System.Drawing.Color.Yellow,
                                     System.Drawing.Color.Green, System.Drawing.Color.Blue, System.Drawing.Color.Purple};
            // Add to the Document
            int group_index = doc.Groups.Add();
            // One attributes object is reused; only the colour changes per face, and the group
            // stays the same.
            ObjectAttributes m_attr = new ObjectAttributes();
            m_attr.ColorSource = ObjectColorSource.ColorFromObject;
            m_attr.AddToGroup(group_index);

            for (int i = 0; i < 6; i++)
            {
                m_attr.ObjectColor = rainBowColors[i];
                doc.Objects.AddMesh(cubeFaces[i], m_attr);
            }
            doc.Views.Redraw();
        }

        /// <summary>
        /// Makes a NURBS surface of degree 3 in U and 4 in V with a 3x5 control grid.
        /// </summary>
        private void AddNurbsCurve(RhinoDoc doc)
        {
            int j, k;

            // This bicubic has 3 rows and 5 columns, the knot vectors
            // must be valid for a 3x5 cubic bezier patch and look 
            // like this
            double[] sknot = new double[4];
            double[] tknot = new double[7];

            sknot[0] = sknot[1] = 0.0;
            sknot[2] = sknot[3] = 1.0;

            tknot[0] = tknot[1] = tknot[2] = 0.0;
            tknot[3] = 1.5;
            tknot[4] = tknot[5] = tknot[6] = 2.0;

            // Create a collection of control vertices organized like a 
            // 3x5 grid
            Point3d[,] points = new Point3d[3, 5];

            for (j = 0; j < 3; j++)
            {
                for (k = 0; k < 5; k++)
                {
                    points[j, k] = new Point3d();

                    // Z = j − k gives a plane sloping down along V, e.g. (2,4) has Z = −2.
                    points[j, k].X = j;
                    points[j, k].Y = k;
                    points[j, k].Z = j - k;
                }
            }

            NurbsSurface nurbsSrf = NurbsSurface.Create(3, false, 3, 4, 3, 5);

            // Set the knot value
            for (j = 0; j < nurbsSrf.KnotsU.Count; j++)
            {
                nurbsSrf.KnotsU[j] = sknot[j];
            }
            for (k = 0; k < nurbsSrf.KnotsV.Count; k++)
            {
                nurbsSrf.KnotsV[k] = tknot[k];
            }
            for (j = 0; j < nurbsSrf.Points.CountU; j++)
            {
                for (k = 0; k < nurbsSrf.Points.CountV; k++)
                {
                    nurbsSrf.Points.SetPoint(j, k, points[j, k]);
                }
            }

            // if it is valid, add it to the doc
            if (nurbsSrf.IsValid)
            {
                doc.Objects.AddSurface(nurbsSrf);
                doc.Views.Redraw();
            }
        }

        private void AddTestCurve(RhinoDoc doc)
        {
            // Starts at (0, 0, 0)
            Point3d[] pointGrid = new Point3d[6];
            pointGrid[0] = new Point3d(0, 0, 0);
            pointGrid[1] = new Point3d(5, 10, 0);
            pointGrid[2] = new Point3d(10, 0, 0);
            pointGrid[3] = new Point3d(15, 10, 0);
            pointGrid[4] = new Point3d(20, 0, 0);
            pointGrid[5] = new Point3d(25, 10, 0);

            // Define the knot vector for a cubic degree NURBS curve with 6 control points
            // Knot vector size must be control points + degree - 1 (for non-cyclic curve)
            double[] knots = new double[8];
            knots[0] = 0;
            knots[1] = 0;
            knots[2] = 0;
            knots[3] = 1;
            knots[4] = 2;
            knots[5] = 3;
            knots[6] = 3;
            knots[7] = 3;

            // Create a NURBS curve using the control points (aka cvs) and knots
            NurbsCurve testCrv = new NurbsCurve(3, false, 4, 6);
            for (int i = 0; i < 6; i++)
            {
                testCrv.Points.SetPoint(i, pointGrid[i]);
            }

            for (int i = 0; i < 8; i++)
            {
                testCrv.Knots[i] = knots[i];
            }

            // if it is valid, add it to the doc
            if (testCrv.IsValid)
            {
                doc.Objects.AddCurve(testCrv);
                doc.Views.Redraw();
            }
        }
    }
}
