/*
 * Collects groups of curves and draws each group that has at least three curves. Curve 1 is drawn
 * in StartColor and curve 2 in EndColor, then the end points of curve 0 are marked with X symbols.
 * AddGeometry creates the outer list on first use and appends one group per call; ClearGeometry
 * replaces it with an empty list. The bounding box includes every curve of every group, even
 * groups too short to be drawn.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

using Soltavex.Operators;

using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    public class PreviewDisplay : DisplayConduit
    {
        List<List<Curve>> curves;
        public int Thickness { get; set; } = 3;

        public Color StartColor { get; set; } = Color.Blue;
        public Color EndColor { get; set; } = Color.Red;

        public PreviewDisplay()
        {
            RhinoApp.WriteLine("Blue = Start, Red = End");
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            foreach (var crvs in curves)
            {
                if (crvs != null && crvs.Count > 2)
                {
                    e.Display.DrawCurve(crvs[1], StartColor, Thickness);
                    e.Display.DrawCurve(crvs[2], EndColor, Thickness);

                    var pts = CurvesOptions.GetCurveEdges(crvs[0]);

                    // Start and End point.
                    if (pts != null && pts.Count > 1)
                    {
                        // Index 0 of the GetCurveEdges result gets EndColor and index 1 gets
                        // StartColor, each 4 pixels wide.
                        e.Display.DrawPoint(pts[0], PointStyle.X, 4, EndColor);
                        e.Display.DrawPoint(pts[1], PointStyle.X, 4, StartColor);
                    }
                }
            }

        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            foreach (var crvs in curves)
            {
                foreach (var crv in crvs)
                {
                    e.IncludeBoundingBox(crv.GetBoundingBox(true));
                }
            }
        }

        public void AddGeometry(List<Curve> previewCurves)
        {
            if (curves == null) curves = new List<List<Curve>>();
            curves.Add(previewCurves);
        }

        public void ClearGeometry()
        {
            curves = new List<List<Curve>>();
        }
    }
}
