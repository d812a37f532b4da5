/*
 * Builds Rhino planes from a transform, from a normal with or without an X direction, by moving an
 * origin, or interactively from three picked points. Both interactive methods chain three GetPoint
 * prompts anchored on the picked origin and return null as soon as one does not succeed.
 * GetRotatedPlanes produces a grid of orientations by nested rotations about a plane's own Z, X
 * and Y axes.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class Planes
    {
        /// <summary>
        /// Transforms a copy of world XY, so the origin lands where the transform sends the world
        /// origin.
        /// </summary>
        public static Rhino.Geometry.Plane GetFromTransform(Transform transform)
        {
            var planeBasic = Plane.WorldXY;
            planeBasic.Transform(transform);

            return planeBasic;
        }

        public static Plane PlaneFromNormal(Point3d origin, Vector3d normal)
        {
            return new Plane(origin, normal);
        }
        /// <summary>
        /// Builds a new plane from a normal and an x-axis direction.
        /// </summary>
        /// <param name="origin">The origin of the output plane</param>
        /// <param name="normal">The Z postive of the output plane</param>
        /// <param name="xAxis">A vector that defines the x-axis.</param>
        public static Plane PlaneFromNormal(Point3d origin, Vector3d normal, Vector3d xAxis)
        {
            xAxis = new Vector3d(xAxis);
            xAxis.Unitize();

            // Y is normal × X. The plane's Z matches the normal only when xAxis is perpendicular
            // to it; an xAxis parallel to the normal gives a zero Y.
            var yAxis = Vector3d.CrossProduct(normal, xAxis);
            return new Plane(origin, xAxis, yAxis);
        }

        /// <summary>
        /// Only the origin changes; the axes are kept and the input plane is left as it was.
        /// </summary>
        public static Plane MovePlane(Plane plane, Point3d origin)
        {
            var retplane = new Plane(plane);
            retplane.Origin = origin;
            return retplane;
        }

        public static Plane? GetPlane()
        {

            var origin = Point3d.Unset;
            var xPoint = Point3d.Unset;
            var yPoint = Point3d.Unset;


            var gp = new GetPoint();
            gp.SetCommandPrompt("Select the origin for plane");
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            origin = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select point in X_direction of plane");
            // Later prompts are measured from the picked origin, and a preview line is drawn from
            // it to the cursor.
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) =>
            {
                e.Display.DrawLine(origin, e.CurrentPoint, System.Drawing.Color.Red);
            };
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            xPoint = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select point in Y-direction of block plane");
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) =>
            {
                e.Display.DrawLine(origin, e.CurrentPoint, System.Drawing.Color.Green);
            };
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            yPoint = gp.Point();


            // The directions from the origin to each pick become the plane's X and Y inputs.
            Vector3d v1 = xPoint - origin;
            Vector3d v2 = yPoint - origin;


            return new Plane(origin, v1, v2);

        }

        /// <summary>
        /// Uses the same picks as GetPlane, but the last step previews a rectangle and its normal,
        /// and the plane is built from the three points.
        /// </summary>
        public static Plane? DrawPlaneDisplayNormal()
        {

            var origin = Point3d.Unset;
            var xPoint = Point3d.Unset;
            var yPoint = Point3d.Unset;


            var gp = new GetPoint();
            gp.SetCommandPrompt("Select the origin for plane");
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            origin = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select a point in the X direction");
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) =>
            {
                e.Display.DrawLine(origin, e.CurrentPoint, System.Drawing.Color.Blue);
            };
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            xPoint = gp.Point();

            gp = new GetPoint();
            gp.SetCommandPrompt("Select a point in the Y direction");
            gp.SetBasePoint(origin, false);
            gp.PermitObjectSnap(true);
            gp.PermitTabMode(true);
            gp.DynamicDraw += (sender, e) =>
            {
                // The closure runs after xPoint is set, so the preview uses the picked X point.
                OnDynamicDraw(sender, e, origin, xPoint);
            };
            gp.Get();
            if (gp.CommandResult() != Rhino.Commands.Result.Success)
            {
                return null;
            }
            yPoint = gp.Point();

            return new Plane(origin, xPoint, yPoint);

        }
        /// <summary>
        /// Runs on every cursor move; the arrow shows which side the plane's Z axis will face.
        /// </summary>
        private static void OnDynamicDraw(object sender, GetPointDrawEventArgs e, Point3d origin, Point3d pointX)
        {
            //Draw the guide rectangle
            Rectangle3d rc = Rectangle3Points(origin, pointX, e.CurrentPoint);
            e.Display.DrawCurve(rc.ToNurbsCurve(), System.Drawing.Color.Blue);

            //Draw the direction arrow
            e.Display.DrawDirectionArrow(rc.Center, rc.Plane.Normal, System.Drawing.Color.Red);

        }

        /// <summary>
        /// The rectangle is as long as a to b and as high as c's distance from the infinite line
        /// ab; a (0,0,0), b (4,0,0) and c (1,3,0) give a 4 by 3 rectangle.
        /// </summary>
        private static Rectangle3d Rectangle3Points(Point3d a, Point3d b, Point3d c)
        {
            Rectangle3d rc = new Rectangle3d();
            Plane p = new Plane(a, b, c);
            // Collinear or coincident points make the plane invalid, and the default rectangle is
            // returned.
            if (p.IsValid)
            {
                double dx = a.DistanceTo(b);
                Line ln = new Line(a, b);
                double dy = ln.DistanceTo(c, false);
                rc = new Rectangle3d(p, dx, dy);
                return rc;
            }
            return rc;
        }

        public static List<Plane> GetRotatedPlanes(Plane startPlane, double step)
        {
            var planes = new List<Plane>();

            // Angles are multiples of step below 90 degrees: step 30 gives n = 3 and angles 0, 30
            // and 60. A step of zero makes the conversion throw, and a negative step gives an
            // empty list.
            int colCount = System.Convert.ToInt32(System.Math.Ceiling(90.0/step));

            for (int i = 0; i < colCount; i++)
            {
                Plane tempPlane = startPlane;
                tempPlane.Rotate(Rhino.RhinoMath.ToRadians(i*step), tempPlane.ZAxis, tempPlane.Origin);

                planes.Add(tempPlane);

                // The total is n × (1 + (n − 1) × n), so n = 3 gives 21 planes.
                for (int j = 0; j < colCount; j++)
                {
                    if (j==0)
                    {
                        continue;
                    }

                    var tempPlane2 = tempPlane.Clone();
                    // Turns about the already rotated plane's own X axis, so the rotations compose
                    // in its local frame.
                    tempPlane2.Rotate(Rhino.RhinoMath.ToRadians(j*step), tempPlane2.XAxis, tempPlane2.Origin);

                    planes.Add(tempPlane2);

                    for (int k = 0; k < colCount; k++)
                    {
                        if (k==0)
                        {
                            continue;
                        }

                        var tempPlane3 = tempPlane2.Clone();
                        tempPlane3.Rotate(Rhino.RhinoMath.ToRadians(k*step), tempPlane3.YAxis, tempPlane3.Origin);

                        planes.Add(tempPlane3);
                    }
                }
            }

            return planes;
        }
    }
}
