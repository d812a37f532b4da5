/*
 * Builds a capped Extrusion from a planar outer profile and planar holes, extruding along the Z
 * axis of the profile plane by a given height. The profiles are mapped into the 2D coordinates of
 * the start plane before being handed to the Extrusion, and the path runs from the plane origin
 * along its normal. The second overload also moves the path ends to where the axis line meets two
 * miter planes, and sets miter normals. Failed checks return null. Reading the tolerance from the
 * active document requires an open document.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Soltavex.RhinoUtils
{
    public static class Extrusions
    {
        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height)
        {
            if (outerProfile == null)
            {
                return null;
            }
            // Heights at or below ZeroTolerance, including negative ones, are rejected, so
            // extrusion only runs along the positive normal of the profile plane.
            if (height <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            // check that the outer profile is planar and get the plane
            Plane startPlane;
            if (!outerProfile.TryGetPlane(out startPlane))
            {
                return null;
            }
            // Example: a profile plane with origin (0,0,5), normal world Z and height 10 gives an
            // axis from (0,0,5) to (0,0,15).
            var axis = new Line
            {
                From = startPlane.PointAt(0, 0, 0),
                To = startPlane.PointAt(0, 0, height)
            };
            if (!axis.IsValid || axis.Length <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            // make sure start plane has orientation consistent with the path direction
            Vector3d normal = startPlane.YAxis;
            Vector3d majorAxis = axis.To - axis.From;
            majorAxis.Unitize();
            if (!normal.IsValid || !normal.IsUnitVector || Math.Abs(normal * majorAxis) > RhinoMath.SqrtEpsilon)
            {
                return null;
            }
            // change the boundary profiles to live on 2d structures
            Transform xform = Transform.ChangeBasis(Plane.WorldXY, startPlane);

            Curve boundary2d = outerProfile.DuplicateCurve();
            boundary2d.Transform(xform);
            boundary2d.ChangeDimension(2);
            var newExtrusion = new Extrusion();
            // The true argument asks for capped ends.
            newExtrusion.SetOuterProfile(boundary2d, true);
            //// Process the holes, if any
            foreach (var innerProfile in innerProfiles)
            {
                Plane innerPlane;
                // Inner profiles without a fitting plane are skipped without error.
                if (innerProfile.TryGetPlane(out innerPlane))
                {
                    if (!innerPlane.IsCoplanar(startPlane, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                    {
                        // Reverse changes the caller's curve in place. A reversed loop fits a
                        // plane with the opposite normal, which IsCoplanar can then accept. Null
                        // is returned only when reversing and refitting both succeed and the
                        // planes still differ; otherwise the profile is added.
                        if (innerProfile.Reverse() && innerProfile.TryGetPlane(out innerPlane) && !innerPlane.IsCoplanar(startPlane, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                        {
                            return null;
                        }
                    }
                    boundary2d = innerProfile.DuplicateCurve();
                    boundary2d.Transform(xform);
                    boundary2d.ChangeDimension(2);
                    newExtrusion.AddInnerProfile(boundary2d);
                }
            }
            // The path and the up direction are set after all profiles, and the final IsValid
            // check catches anything the extrusion rejects.
            newExtrusion.SetPathAndUp(axis.From, axis.To, normal);
            if (!newExtrusion.IsValid)
                return null;
            return newExtrusion;

        }

        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height, Plane miterStart, Plane miterEnd)
        {
            if (outerProfile == null)
            {
                return null;
            }
            if (height <= RhinoMath.ZeroTolerance)
            {
                return null;
            }

            // check that the outer profile is planar and get the plane
            Plane startPlane;
            if (!outerProfile.TryGetPlane(out startPlane))
            {
                return null;
            }
            var axis = new Line
            {
                From = startPlane.PointAt(0, 0, 0),
                To = startPlane.PointAt(0, 0, height)
            };
            if (!axis.IsValid || axis.Length <= RhinoMath.ZeroTolerance)
            {
                return null;
            }
            // make sure start plane has orientation consistent with the path direction
            Vector3d normal = startPlane.YAxis;
            Vector3d majorAxis = axis.To - axis.From;
            majorAxis.Unitize();
            if (!normal.IsValid || !normal.IsUnitVector || Math.Abs(normal * majorAxis) > RhinoMath.SqrtEpsilon)
            {
                return null;
            }
            // change the boundary profiles to live on 2d structures
            Transform xform = Transform.ChangeBasis(Plane.WorldXY, startPlane);

            Curve boundary2d = outerProfile.DuplicateCurve();
            boundary2d.Transform(xform);
            boundary2d.ChangeDimension(2);
            var newExtrusion = new Extrusion();


            Point3d extStartPoint = axis.From;
            Point3d extEndPoint = axis.To;
            double axisT;
            // LinePlane treats the axis as an infinite line, so t can fall outside 0 to 1.
            // Example: axis (0,0,0)-(0,0,10) and an end plane at Z 12 give t 1.2 and end point
            // (0,0,12). When there is no single intersection point, the original end is kept.
            if(Intersection.LinePlane(axis, miterStart,out axisT))
                extStartPoint = axis.PointAt(axisT);

            double axisT2;
            if(Intersection.LinePlane(axis, miterEnd,out axisT2))
                extEndPoint = axis.PointAt(axisT2);

            newExtrusion.MiterPlaneNormalAtStart = miterStart.Normal;
            // A miter is checked only when the normal's angle to world Z, in radians rounded to
            // three decimals, is nonzero. If the extrusion reports no start miter, the plane is
            // flipped to negate its normal and tried once more, and a second miss returns null.
            if(Math.Round(Vector3d.VectorAngle(miterStart.Normal,Plane.WorldXY.ZAxis),3) != 0)
                if (newExtrusion.IsMiteredAtStart == false)
                {
                    // try flip of creation plane
                    miterStart.Flip();
                    newExtrusion.MiterPlaneNormalAtStart = miterStart.Normal;
                    if (Math.Round(Vector3d.VectorAngle(miterStart.Normal, Plane.WorldXY.ZAxis), 3) != 0)
                        if (newExtrusion.IsMiteredAtStart == false)
                            return null;
                }
                


            // The end miter follows the same flip-and-retry rule as the start miter.
            newExtrusion.MiterPlaneNormalAtEnd = miterEnd.Normal;
            if (Math.Round(Vector3d.VectorAngle(miterEnd.Normal, Plane.WorldXY.ZAxis), 3) != 0)
                if (newExtrusion.IsMiteredAtEnd == false)
                {
                    // try flip of creation plane
                    miterEnd.Flip();
                    newExtrusion.MiterPlaneNormalAtEnd = miterEnd.Normal;
                    if (Math.Round(Vector3d.VectorAngle(miterEnd.Normal, Plane.WorldXY.ZAxis), 3) != 0)
                        if (newExtrusion.IsMiteredAtEnd == false)
                            return null;
                }

            newExtrusion.SetOuterProfile(boundary2d, true);
            //// Process the holes, if any
            foreach (var innerProfile in innerProfiles)
            {
                Plane innerPlane;
                if (innerProfile.TryGetPlane(out innerPlane))
                {
                    if (!innerPlane.IsCoplanar(startPlane, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                    {
                        if (innerProfile.Reverse() && innerProfile.TryGetPlane(out innerPlane) && !innerPlane.IsCoplanar(startPlane, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                        {
                            return null;
                        }
                    }
                    boundary2d = innerProfile.DuplicateCurve();
                    boundary2d.Transform(xform);
                    boundary2d.ChangeDimension(2);
                    newExtrusion.AddInnerProfile(boundary2d);
                }
            }
            // The path runs between the clipped points, so its length can differ from height.
            newExtrusion.SetPathAndUp(extStartPoint, extEndPoint, normal);
            if (!newExtrusion.IsValid)
                return null;
            return newExtrusion;

        }

    }
}
