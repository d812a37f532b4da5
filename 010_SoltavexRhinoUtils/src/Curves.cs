/*
 * Builds and previews rectangles defined by a center and one corner in a world-Z plane, and splits
 * a box Brep into one boundary curve per face. The drawing handler suits a GetPoint DynamicDraw
 * event and rebuilds the rectangle from the cursor on each redraw.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Drawing;

namespace Soltavex.RhinoUtils
{
    public static class Curves
    {
        #region RectanglesCenterCorner


        public static void DrawRectangleCenterCorner(object sender, GetPointDrawEventArgs e, Point3d origin)
        {
            Rectangle3d rectangle = RectangleCenterCorner(origin, e.CurrentPoint);

            e.Display.DrawCurve(rectangle.ToNurbsCurve(), Color.AliceBlue);
        }



        public static Rectangle3d RectangleCenterCorner(Point3d center, Point3d corner)
        {
            if (!center.IsValid || !corner.IsValid)
                return Rectangle3d.Unset;

            // Only X and Y of the corner are used. Example: center (0,0,0) and corner (3,2,7) give
            // width 6 and height 4, intervals [-3,3] and [-2,2], so the corner sits at (3,2,0).
            double xWidth = (corner.X - center.X) * 2;
            double yHeight = (corner.Y - center.Y) * 2;

            Plane currentPlane = new Plane(center, Vector3d.ZAxis);

            Interval rectWidth = new Interval(-xWidth / 2, xWidth / 2);
            Interval rectHeight = new Interval(-yHeight / 2, yHeight / 2);

            Rectangle3d rect3d = new Rectangle3d(currentPlane, rectWidth, rectHeight);

            if (rect3d.IsValid)
                return rect3d;

            return Rectangle3d.Unset;
        }
        #endregion

        #region Edges
        /// <summary>
        /// Retrieve the joined boundary curve of each face of a box
        /// </summary>
        /// <param name="brepBox">The box as a Brep</param>
        /// <returns>One joined curve per face</returns>
        public static List<Curve> GetEdgesFromBox(Brep brepBox)
        {
            var edges = new List<Curve>();

            for (int i = 0; i < brepBox.Faces.Count; i++)
            {
                // A single-face Brep has only naked edges, so all of them are duplicated. For a
                // box face the four edges join into one loop, and only the first joined curve is
                // kept.
                Curve[] finalCurves = Curve.JoinCurves(new List<Curve>(brepBox.Faces[i].ToBrep().DuplicateEdgeCurves(true)));
                edges.Add(finalCurves[0]);

            }


            return edges;
        }
        #endregion
    }
}
