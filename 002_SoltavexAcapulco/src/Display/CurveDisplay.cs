/*
 * Keeps a list of curves and draws each one in a single colour and thickness as a viewport
 * overlay. It then redraws the second and third curves in blue and red, in both the overlay pass
 * and the post-objects pass. AddCurve and RemoveCurve edit the list while briefly disabling the
 * conduit. addCurves, Empty and ClearCurves replace the list outright. The bounding box covers
 * every curve in the list.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    public class CurveDisplay : DisplayObject
    {
        List<Curve> curves { get; set; }

        public int Thickness { get; set; } = 1;
        public Color Color { get; set; } = Color.Red;

        public CurveDisplay()
        {
            curves = new List<Curve>();
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes the caller makes to that list appear
        /// at the next redraw.
        /// </summary>
        public CurveDisplay(List<Curve> curves, Color color)
        {
            this.curves = curves;
            Color = color;
        }
        public CurveDisplay(Curve curve, Color color)
        {
            curves = new List<Curve>() { curve };
            Color = color;
        }
        public CurveDisplay(Curve curve, Color color, int thickness)
        {
            curves = new List<Curve>() { curve };
            Color = color;
            Thickness = thickness;
        }

        public CurveDisplay(List<Curve> curves, int thickness)
        {
            this.curves = curves;
            Thickness = thickness;
        }

        /// <summary>
        /// Replaces the current list rather than appending to it, again keeping the caller's
        /// reference.
        /// </summary>
        public void addCurves(List<Curve> curves, int thickness)
        {
            this.curves = curves;
            Thickness = thickness;

        }

        /// <summary>
        /// When adding a new curve to the list, disabling,
        /// adding the curve and re-enabling will cause
        /// a partial-update to occur without flickering.
        /// </summary>
        public void AddCurve(Curve c)
        {
            // When the conduit is already off, the curve is only added and the conduit stays off;
            // it is drawn once something enables it.
            if (Enabled)
            {
                Enabled = false;
                curves.Add(c);
                Enabled = true;
            }
            else
            {
                curves.Add(c);
            }
        }

        public void RemoveCurve(Curve c)
        {
            if (Enabled)
            {
                Enabled = false;
                curves.Remove(c);
                Enabled = true;
            }
        }

        public void Empty()
        {
            // Empty also switches the conduit off, whereas ClearCurves leaves Enabled as it is.
            Enabled = false;
            curves = new List<Curve>();
        }

        public void ClearCurves()
        {
            curves = new List<Curve>();
        }

        protected override void DrawOverlay(DrawEventArgs e)
        {
            foreach (var c in curves)
            {
                e.Display.DrawCurve(c, Color, Thickness);
            }
            // Needs at least three curves; with two or fewer, only the uniform-colour loop above
            // draws. Example: with four curves, all four are drawn in Color, then index 1 is drawn
            // over in blue and index 2 in red.
            if (curves != null && curves.Count > 2)
            {
                e.Display.DrawCurve(curves[1], Color.Blue, Thickness);
                e.Display.DrawCurve(curves[2], Color.Red, Thickness);
            }
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            RhinoApp.WriteLine("Blue = StartPtCut, Red = EndPtCut");

            if (curves != null && curves.Count > 2)
            {
                e.Display.DrawCurve(curves[1], Color.Blue, Thickness);
                e.Display.DrawCurve(curves[2], Color.Red, Thickness);
            }
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            foreach (var c in curves)
            {
                e.IncludeBoundingBox(c.GetBoundingBox(true));
            }

        }

    }
}
