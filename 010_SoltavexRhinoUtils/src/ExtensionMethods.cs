/*
 * Extension helpers for planes, surfaces and vectors. The plane helpers return new planes instead
 * of changing the receiver, test which side of a plane a point lies on, compare plane equations,
 * and add a visible plane marker to a document as a group. The surface helpers find a normal at
 * the area centroid and extend a surface on all four sides. The vector helpers rescale vectors and
 * compare their directions.
 */
using System.Collections.Generic;
using System;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;
using System.Drawing;

namespace Soltavex.RhinoUtils
{
    public static class ExtensionMethods
    {
        

        #region Plane

        public static Plane Move(this Plane plane, Point3d origin)
        {
            Plane p = new Plane(plane);
            p.Origin = origin;
            return p;
        }


        public static Plane Offset(this Plane plane, double distance, bool reversedNormalDirection = false)
        {
            Plane p = new Plane(plane);

            // The normal is unitized first, so distance is in model units whatever the normal's
            // length. A negative distance, like reversedNormalDirection, moves the plane against
            // the normal.
            var axis = new Vector3d(plane.Normal);

            axis.Unitize();
            axis *= distance;

            if (reversedNormalDirection)
                axis.Reverse();

            p.Origin = plane.Origin + axis;

            return p;
        }

        /// <summary>
        /// Reversing Y while keeping X makes the computed Z axis (X cross Y) point the other way,
        /// giving an opposite normal with the same origin and X axis.
        /// </summary>
        public static Plane ReversePlaneZDir(this Plane plane)
        {
            Vector3d yDir = plane.YAxis;
            yDir.Reverse();

            return new Plane(plane.Origin, plane.XAxis, yDir);
        }

        public static bool IsPointAbovePlane(this Plane plane, Point3d point)
        {
            // Get the distance to the plane
            plane.ClosestParameter(point, out double u, out double v);
            Point3d planePoint = plane.PointAt(u, v);
            // The distance is the length from the point to its foot on the plane, and values under
            // 0.0005 round to zero below.
            double distance = point.DistanceTo(planePoint);

            // Could be directly on the plane!
            if (Math.Round(distance, 3) == 0)
                return false;

            // create the line to check
            Line checkLine = new Line(planePoint, plane.Normal, distance / 2);

            //Check if above
            if (checkLine.To.DistanceTo(point) > distance)
                return false;

            // A point on the normal side is distance/2 from the check point, and one on the other
            // side is 1.5 times distance away. Example: 4 units above gives 2 (true), and 4 units
            // below gives 6 (false).
            return true;
        }

        public static bool IsCoplanar(this Plane plane, Plane testPlane, double tolerance)
        {
            if (!plane.IsValid || !testPlane.IsValid)
                return false;
            if (tolerance< RhinoMath.ZeroTolerance)
                tolerance = RhinoMath.ZeroTolerance;
            // Plane equations depend on normal direction, so coincident planes with opposite
            // normals give negated coefficients and do not count as coplanar here. The tolerance
            // is floored at ZeroTolerance.
            double[] first = plane.GetPlaneEquation();
            double[] second = testPlane.GetPlaneEquation();
            return Math.Abs(first[0] - second[0]) < tolerance && Math.Abs(first[1] - second[1]) < tolerance && (Math.Abs(first[2] - second[2]) < tolerance && Math.Abs(first[3] - second[3]) < tolerance);
        }

        /// <summary>
        /// Adds the Visual Representation of the Plane into the Doc as a Group
        /// </summary>
        public static int GetDebugPlane(this Plane plane, RhinoDoc doc)
        {
            // The 180 by 180 surface starts at the origin, so it covers only the positive X,
            // positive Y quarter of the plane. The axis lines are 200 long and coloured red, green
            // and blue.
            Rhino.Geometry.Surface srf = new PlaneSurface(
                plane,
                new Interval(0, 180),
                new Interval(0, 180));

            List<Guid> guids = new List<Guid>();
            guids.Add(doc.Objects.AddSurface(srf));

            Line xAxis = new Line(plane.Origin, plane.XAxis, 200);
            Line yAxis = new Line(plane.Origin, plane.YAxis, 200);
            Line zAxis = new Line(plane.Origin, plane.ZAxis, 200);

            ObjectAttributes att = new ObjectAttributes();
            att.ColorSource = ObjectColorSource.ColorFromObject;
            att.ObjectColor = Color.Red;
            att.Name = "XAxis";

            guids.Add(doc.Objects.AddLine(xAxis, att));
            att.ObjectColor = Color.Green;
            att.Name = "YAxis";
            guids.Add(doc.Objects.AddLine(yAxis, att));
            att.ObjectColor = Color.Blue;
            att.Name = "ZAxis";
            guids.Add(doc.Objects.AddLine(zAxis, att));

            // Returns the index of the new group holding the surface and the three axis lines.
            return doc.Groups.Add("Plane", guids);
        }

        #endregion

        #region Surface

        public static bool GetNormalAtCentroidSurface(this Surface srf, out Point3d centroid, out Vector3d normal)
        {
            // The area centroid can lie off the surface, for example inside a hole, so it is
            // pulled to the closest surface point before the normal is taken.
            AreaMassProperties areaProperties = AreaMassProperties.Compute(srf);

            // SET DEFAULT for the true command
            centroid = Point3d.Unset;
            // Both outputs stay Unset when the closest-point search fails.
            normal = Vector3d.Unset;

            // Find Centroid
            if (!srf.ClosestPoint(areaProperties.Centroid, out double u, out double v))
                return false;

            // get Normal
            normal = srf.NormalAt(u, v);

            // set outputs
            centroid = srf.PointAt(u,v);
            return true;
        }

        public static Surface ExtendSurfaceAllDirections(this Surface srf, double dist, bool flipped)
        {
            // Extend all four sides
            Surface extendedSrf = srf;

            // Extend returns null on failure; that side is then left as it was.
            for (int i = (int)IsoStatus.West;i <= (int)IsoStatus.North;i++)
                extendedSrf = extendedSrf.Extend((IsoStatus)i,dist, true) ?? extendedSrf;

            // Reversing direction 0 in place flips the normal. If every Extend failed, extendedSrf
            // is still the caller's surface, so that surface itself is reversed.
            if (flipped)
                extendedSrf.Reverse(0, true);

            return extendedSrf;
        }





        #endregion

        #region Vector
        public static Vector3d SetLength(this Vector3d vector, double length, bool reverse = false)
        {
            // Works on a copy. The result points along the input, or against it when reverse is
            // true, with the given length.
            Vector3d vec = new Vector3d(vector);
            vec.Unitize();
            vec *= length;

            if (reverse)
                vec.Reverse();

            return vec;
        }

        public static bool SimilarDirection(this Vector3d vector, Vector3d otherVector, double angleTolDegrees = 90)
        {
            // The test is strict, so with the default of 90 degrees perpendicular vectors are not
            // similar; only vectors with a positive dot product are.
            if (RhinoMath.ToDegrees(Vector3d.VectorAngle(vector,otherVector)) < angleTolDegrees)
                return true;
            return false;
        }

        #endregion



    }
}
