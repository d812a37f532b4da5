/*
 * Draws a single white point of size 5 after objects are drawn. Transform moves the stored point
 * in place, so the next redraw shows it at its new position.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace AdaptiveProfiles.Commands
{
    public class PointConduit : DisplayConduit
    {
        private Point3d point;
        public PointConduit(Point3d point)
        {
            this.point = point;
        }
        public virtual void Transform(Transform xform)
        {
            point.Transform(xform);
        }
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawPoint(point, PointStyle.Simple, 5, Color.White);
        }
    }
}
