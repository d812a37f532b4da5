/*
 * Draws a plane's X and Y axes as red and blue arrows with 3D "X" and "Y" labels. All geometry is
 * computed once in the constructor from the plane and axis length, so later changes to the source
 * plane are not reflected. The same arrows and labels are drawn in both the pre-draw and post-draw
 * passes.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Ape.Display
{
    public class PlaneDisplay : DisplayConduit
    {
        private Line XAxis { get; set; }
        private Line YAxis { get; set; }
        private Plane Plane { get; set; }
        private Plane XTextPlane { get; set; }
        private Plane YTextPlane { get; set; }

        private double AxisLength { get; set; }

        public PlaneDisplay(Plane plane, double axisLength)
        {
            // The Line constructor taking a point and a vector ends at origin plus the scaled axis
            // vector, so each arrow is axisLength long.
            XAxis = new Line(plane.Origin, plane.XAxis * axisLength);
            YAxis = new Line(plane.Origin, plane.YAxis * axisLength);
            Plane = plane;
            AxisLength = axisLength;
            SetTextPlanes();
        }

        private void SetTextPlanes()
        {
            // Each text plane is the source plane shifted by the full axis vector, so its label
            // origin sits at that arrow's tip.
            Plane XPlane = Plane.Clone();
            XPlane.Translate(XAxis.Direction);
            Plane YPlane = Plane.Clone();
            YPlane.Translate(YAxis.Direction);

            XTextPlane = XPlane;
            YTextPlane = YPlane;
        }

        protected override void PreDrawObjects(DrawEventArgs e)
        {
            base.PreDrawObjects(e);
            e.Display.DrawArrow(XAxis, Color.Red);
            e.Display.DrawArrow(YAxis, Color.Blue);

            // Text height is a tenth of the axis length; an axis of 50 units gives labels 5 units
            // high.
            e.Display.Draw3dText("X", Color.Red, XTextPlane, AxisLength / 10, "Arial");
            e.Display.Draw3dText("Y", Color.Blue, YTextPlane, AxisLength / 10, "Arial");
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawArrow(XAxis, Color.Red);
            e.Display.DrawArrow(YAxis, Color.Blue);

            e.Display.Draw3dText("X", Color.Red, XTextPlane, AxisLength / 10, "Arial");
            e.Display.Draw3dText("Y", Color.Blue, YTextPlane, AxisLength / 10, "Arial");
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(new LineCurve(YAxis).GetBoundingBox(true));
            e.IncludeBoundingBox(new LineCurve(XAxis).GetBoundingBox(true));
        }
    }
}
