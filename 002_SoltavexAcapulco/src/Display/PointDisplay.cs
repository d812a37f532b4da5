/*
 * Holds a list of points and, after the document objects are drawn, marks the first two as X
 * symbols: index 0 in red and index 1 in blue. Any further points are held but not drawn. Points
 * can be appended one at a time, replaced as a whole with AddPoints, or cleared.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Displays a list of points.
    /// </summary>
    public class PointDisplay : DisplayObject
    {

        List<Point3d> points { get; set; }

        public PointDisplay()
        {
            points = new List<Point3d>();
        }

        public PointDisplay(List<Point3d> points)
        {
            // Copies into a new list so later edits to the caller's list do not reach this
            // display, unlike AddPoints, which keeps the caller's list.
            this.points = new List<Point3d>();
            foreach (var p in points)
            {
                this.points.Add(p);
            }
        }

        /// <summary>
        /// Appends a new point to the end of the list.
        /// </summary>
        public void AddPoint(Point3d p)
        {
            if (Enabled)
            {
                Enabled = false;
                points.Add(p);
                Enabled = true;
            }
        }

        public void AddPoints(List<Point3d> pts)
        {
            points = pts;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            RhinoApp.WriteLine("Blue = StartPt, Red = EndPt");

            if (points != null && points.Count > 1)
            {
                e.Display.DrawPoint(points[0], PointStyle.X, 4, Color.Red);
                e.Display.DrawPoint(points[1], PointStyle.X, 4, Color.Blue);
            }
        }

        /// <summary>
        /// Returns a list of Endpoints from a curve.
        /// End pt, Start pt.
        /// </summary>
        public static List<Point3d> GetCurveEdges(Curve crv)
        {
            // The end point comes first and the start point second, so index 0 is the curve's end.
            return new List<Point3d>() { crv.PointAtEnd, crv.PointAtStart };
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            base.CalculateBoundingBox(e);
        }

        public void ClearPoints()
        {
            points = new List<Point3d>();
        }
    }
}
