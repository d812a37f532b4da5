/*
 * Builds Plane values from transforms, normals and axes, and lets the user define a plane by
 * picking points in a viewport. The helper methods return new planes and leave their inputs
 * unchanged. GetPlane and DrawPlaneDisplayNormal each ask for an origin, an X point and a Y point
 * with GetPoint, and return null as soon as any pick does not succeed. Both draw a live preview
 * through DynamicDraw; the second previews a rectangle and a normal arrow, built by OnDynamicDraw
 * and Rectangle3Points.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Soltavex.RhinoUtils
{
    public static class Planes
    {
        public static Plane GetFromTransform(Transform transform)
        {
            // Applying the transform to world XY gives the plane that the transform carries the
            // world frame to; the identity transform returns world XY.
            Plane plane = Plane.WorldXY;
            plane.Transform(transform);
            return plane;
        }

        public static Plane PlaneFromNormal(Point3d origin, Vector3d normal)
        {
            return new Plane(origin, normal);
        }

        public static Plane PlaneFromNormal(Point3d origin, Vector3d normal, Vector3d xAxis)
        {
            // Unitizing a local copy leaves the caller's vector unchanged.
            xAxis = new Vector3d(xAxis);
            xAxis.Unitize();
            // Normal cross X gives a Y perpendicular to both; for normal (0,0,1) and X (2,0,0), X
            // becomes (1,0,0) and Y is (0,1,0), so the plane's normal matches the one given.
            Vector3d yaxis = Vector3d.CrossProduct(normal,xAxis);
            return new Plane(origin, xAxis, yaxis);
        }

        public static Plane MovePlane(Plane plane, Point3d origin)
        {
            // Plane is a value type, so the input plane keeps its origin and only the copy moves.
            Plane newPlane = new Plane(plane);
            newPlane.Origin = origin;
            return newPlane;
        }

        public static Plane? GetPlane()
        {
            Point3d planeOrigin = new Point3d(Point3d.Unset);
            Point3d pointInXDirection;
            Point3d pointInYDirection;
            GetPoint getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select the origin for plane");
            getPoint.Get();

            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            planeOrigin = getPoint.Point();
            getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select point in X_direction of plane");
            getPoint.SetBasePoint(planeOrigin, false);
            getPoint.PermitObjectSnap(true);
            getPoint.PermitTabMode(true);
            // The red rubber-band line runs from the picked origin to the cursor; the Y pick below
            // uses green.
            getPoint.DynamicDraw += delegate(object sender, GetPointDrawEventArgs e)
            {
                e.Display.DrawLine(planeOrigin, e.CurrentPoint, Color.Red);
            };

            getPoint.Get();

            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            pointInXDirection = getPoint.Point();
            getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select point in Y-direction of block plane");
            getPoint.SetBasePoint(planeOrigin, false);
            getPoint.PermitObjectSnap(true);
            getPoint.PermitTabMode(true);
            getPoint.DynamicDraw += delegate(object sender, GetPointDrawEventArgs e)
            {
                e.Display.DrawLine(planeOrigin, e.CurrentPoint, Color.Green);
            };

            getPoint.Get();

            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            pointInYDirection = getPoint.Point();
            // The picked points become direction vectors from the origin, so only their directions
            // matter, not their distances.
            Vector3d vectorX = pointInXDirection - planeOrigin;
            Vector3d vectorY = pointInYDirection - planeOrigin;

            return new Plane(planeOrigin, vectorX, vectorY);
        }

        public static Plane? DrawPlaneDisplayNormal()
        {
            Point3d origin = new Point3d(Point3d.Unset);
            Point3d xPoint = new Point3d(Point3d.Unset);
            Point3d yPoint = new Point3d(Point3d.Unset);
            GetPoint getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select the origin for plane");
            getPoint.Get();

            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            origin = getPoint.Point();
            getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select a point in the X direction");
            getPoint.SetBasePoint(origin, false);
            getPoint.PermitObjectSnap(true);
            getPoint.PermitTabMode(true);
            getPoint.DynamicDraw += delegate (object sender, GetPointDrawEventArgs e)
            {
                e.Display.DrawLine(origin, e.CurrentPoint, Color.Blue);
            };

            getPoint.Get();
            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            xPoint = getPoint.Point();
            getPoint = new GetPoint();
            getPoint.SetCommandPrompt("Select a point in the Y direction");
            getPoint.SetBasePoint(origin, false);
            getPoint.PermitObjectSnap(true);
            getPoint.PermitTabMode(true);
            getPoint.DynamicDraw += delegate (object sender, GetPointDrawEventArgs e)
            {
                // The delegate captures origin and xPoint, and both are already set when this pick
                // starts.
                OnDynamicDraw(sender, e, origin, xPoint);
            };

            getPoint.Get();
            if (getPoint.CommandResult() != Rhino.Commands.Result.Success)
                return null;

            yPoint = getPoint.Point();
            // This Plane constructor takes three points rather than an origin and two direction
            // vectors.
            return new Plane(origin, xPoint, yPoint);               
        }

        private static void OnDynamicDraw(object sender, GetPointDrawEventArgs e, Point3d origin, Point3d pointX)
        {
            // The rectangle spans the origin, the X point and the cursor; its plane normal is
            // drawn as an arrow at its center.
            Rectangle3d rectangle = Rectangle3Points(origin, pointX, e.CurrentPoint);
            e.Display.DrawCurve(rectangle.ToNurbsCurve(), Color.Blue);
            e.Display.DrawDirectionArrow(rectangle.Center, rectangle.Plane.Normal, Color.Red);
        }

        private static Rectangle3d Rectangle3Points(Point3d a, Point3d b, Point3d c)
        {
            Rectangle3d rectangle3d = new Rectangle3d();
            // Three collinear points give an invalid plane, and the default rectangle is returned
            // instead.
            Plane pl = new Plane(a, b, c);
            if (pl.IsValid)
            {
                double width = a.DistanceTo(b);
                Line l0 = new Line(a, b);
                // Passing false measures to the infinite line through a and b, not to the segment;
                // for example, a=(0,0,0), b=(4,0,0) and c=(1,3,0) give width 4 and height 3.
                double height = l0.DistanceTo(c, false);
                rectangle3d = new Rectangle3d(pl, width, height);
                return rectangle3d;
            }

            return rectangle3d;
        }

    }
}
