/*
 * Draws a plane's X and Y axes in the Rhino viewports as red and blue arrows with "X" and "Y"
 * labels at their tips. The constructor fixes the arrow lines and label planes once and the draw
 * overrides only read them, so a changed plane needs a new instance. The pre- and post-object
 * passes draw the same set, and the bounding box hook reports the arrows to the view.
 */
using Rhino.Display;
using Rhino.Geometry;

namespace Profiles.Core.Profile
{
    public class PlaneDisplay : DisplayConduit
    {
        Line XAxis { get; set; }
        Line YAxis { get; set; }
        Plane Plane { get; set; }
        Plane XTextPlane { get; set; }
        Plane YTextPlane { get; set; }
        double AxisLength { get; set; }

        public PlaneDisplay(Plane plane, double axisLength)
        {
            // Line(Point3d, Vector3d) treats the second argument as a span, so with axisLength 50
            // the arrow runs from the origin to origin + 50 * axis.
            XAxis = new Line(plane.Origin, plane.XAxis * axisLength);
            YAxis = new Line(plane.Origin, plane.YAxis * axisLength);
            Plane = plane;
            AxisLength = axisLength;
            SetTextPlanes();
        }

        private void SetTextPlanes()
        {
            Plane xTextPlane = Plane.Clone();   
            // Translating by the axis span puts each label plane's origin at its arrow tip.
            xTextPlane.Translate(XAxis.Direction);
            
            Plane yTextPlane = Plane.Clone();
            yTextPlane.Translate(YAxis.Direction);
            
            XTextPlane = xTextPlane;
            YTextPlane = yTextPlane;
        }
       
        protected override void PreDrawObjects(DrawEventArgs e)
        {
            base.PreDrawObjects(e);

            e.Display.DrawArrow(XAxis, System.Drawing.Color.Red);
            e.Display.DrawArrow(YAxis, System.Drawing.Color.Blue);

            // Label height scales with the arrows: axisLength 50 gives text 5 units tall.
            e.Display.Draw3dText("X", System.Drawing.Color.Red, XTextPlane, AxisLength / 10, "Arial");
            e.Display.Draw3dText("Y", System.Drawing.Color.Blue, YTextPlane, AxisLength / 10, "Arial");
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawArrow(XAxis, System.Drawing.Color.Red);
            e.Display.DrawArrow(YAxis, System.Drawing.Color.Blue);
            e.Display.Draw3dText("X", System.Drawing.Color.Red, XTextPlane, AxisLength / 10, "Arial");
            e.Display.Draw3dText("Y", System.Drawing.Color.Blue, YTextPlane, AxisLength / 10, "Arial");
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Reporting the arrow extents lets the view include them even where no scene object
            // reaches that far.
            e.IncludeBoundingBox(new LineCurve(YAxis).GetBoundingBox(true));
            e.IncludeBoundingBox(new LineCurve(XAxis).GetBoundingBox(true));
        }
    }
}
