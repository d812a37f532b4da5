using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    /// <summary>
    /// Builds extrusions from planar profiles; every failure returns null rather than throwing.
    /// </summary>
    public static class Extrusions {
        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height) {
            // Heights at or below 1E-12 are treated as zero, so zero or negative heights give
            // null.
            if (outerProfile == null || height <= 1E-12) {
                return null;
            }
            // The profile plane defines both the extrusion direction (its normal) and the up
            // vector.
            if (!outerProfile.TryGetPlane(out Plane plane)) {
                return null;
            }
            Line line = new Line() {
                From = plane.PointAt(0, 0, 0),
                To = plane.PointAt(0, 0, height)
            };
            if (!line.IsValid || line.Length <= 1E-12) {
                return null;
            }

            // The plane's Y axis is the extrusion's up vector and must be a unit vector
            // perpendicular to the path; the tolerance is roughly the square root of double
            // epsilon.
            Vector3d vector3d = plane.YAxis;
            Vector3d deltaVector = line.To - line.From;
            deltaVector.Unitize();
            if (!vector3d.IsValid || !vector3d.IsUnitVector || Math.Abs(vector3d * deltaVector) > RhinoMath.SqrtEpsilon) {
                return null;
            }

            // Maps the profile plane onto WorldXY, so a profile point at plane coordinates (2, 3)
            // lands at world (2, 3, 0) before being flattened to 2D.
            Transform transform = Transform.ChangeBasis(Plane.WorldXY, plane);
            Curve curve = outerProfile.DuplicateCurve();
            curve.Transform(transform);
            curve.ChangeDimension(2);
            Extrusion extrusion1 = new Extrusion();
            extrusion1.SetOuterProfile(curve, true);

            // Throws if innerProfiles is null. Inner curves that are not planar are skipped
            // silently.
            for (int i = 0; i < innerProfiles.Length; i++) {
                if (innerProfiles[i].TryGetPlane(out Plane plane1)) {
                    // A non-coplanar inner curve is reversed once and checked again, because a
                    // reversed normal can make the planes coplanar; if it still fails, the whole
                    // extrusion fails.
                    if (!plane.IsCoplanar(plane1, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false) && innerProfiles[i].Reverse()) {
                        if (innerProfiles[i].TryGetPlane(out plane1) && !plane.IsCoplanar(plane1, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false)) {
                            return null;
                        }
                    }
                    curve = innerProfiles[i].DuplicateCurve();
                    curve.Transform(transform);
                    curve.ChangeDimension(2);
                    extrusion1.AddInnerProfile(curve);
                }
            }
            extrusion1.SetPathAndUp(line.From, line.To, vector3d);
            if (extrusion1.IsValid) {
                return extrusion1;
            }

            return null;
        }

        /// <summary>
        /// Same as the overload above, but the ends are cut by miterStart and miterEnd.
        /// </summary>
        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height, Plane miterStart, Plane miterEnd) {
            if (outerProfile == null || height <= 1E-12) {
                return null;
            }
            if (!outerProfile.TryGetPlane(out Plane plane)) {
                return null;
            }

            Line line = new Line() {
                From = plane.PointAt(0, 0, 0),
                To = plane.PointAt(0, 0, height)
            };
            if (!line.IsValid || line.Length <= 1E-12) {
                return null;
            }

            Vector3d vector3d = plane.YAxis;
            Vector3d deltaVector = line.To - line.From;
            deltaVector.Unitize();
            if (!vector3d.IsValid || !vector3d.IsUnitVector || Math.Abs(vector3d * deltaVector) > RhinoMath.SqrtEpsilon) {
                return null;
            }

            Transform transform = Transform.ChangeBasis(Plane.WorldXY, plane);
            Curve curve = outerProfile.DuplicateCurve();
            // Unlike the plain overload, the outer profile is reversed before it is flattened.
            curve.Reverse();
            curve.Transform(transform);
            curve.ChangeDimension(2);
            Extrusion extrusion1 = new Extrusion();
            Point3d from = line.From, to = line.To;
            // Clips the path to the miter planes. If either plane is parallel to the path, that
            // endpoint stays at the unmitered end.
            if (Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterStart, out double num)) {
                from = line.PointAt(num);
            }
            if (Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterEnd, out double num1)) {
                to = line.PointAt(num1);
            }

            Plane plane1 = miterStart;
            Plane plane2 = miterEnd;
            // Keeps the path running upward in world Z by swapping which miter plane belongs to
            // which end. This relies on num and num1 having been set by the intersections above.
            if (from.Z > to.Z) {
                plane1 = miterEnd;
                plane2 = miterStart;
                from = line.PointAt(num1);
                to = line.PointAt(num);
            }

            // Miter normals are expressed in the same WorldXY frame as the profile.
            plane1.Transform(transform);
            plane2.Transform(transform);
            extrusion1.MiterPlaneNormalAtStart = plane1.Normal;
            // A normal more than about 0.001 rad off Z that the extrusion still reports as
            // unmitered is flipped once; if it is still rejected, the result is null.
            if (Math.Round(Vector3d.VectorAngle(plane1.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion1.IsMiteredAtStart) {
                plane1.Flip();
                extrusion1.MiterPlaneNormalAtStart = plane1.Normal;
                if (Math.Round(Vector3d.VectorAngle(plane1.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion1.IsMiteredAtStart) {
                    return null;
                }
            }

            extrusion1.MiterPlaneNormalAtEnd = plane2.Normal;
            if (Math.Round(Vector3d.VectorAngle(plane2.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion1.IsMiteredAtEnd) {
                plane2.Flip();
                extrusion1.MiterPlaneNormalAtEnd = plane2.Normal;
                if (Math.Round(Vector3d.VectorAngle(plane2.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion1.IsMiteredAtEnd) {
                    return null;
                }
            }
            extrusion1.SetOuterProfile(curve, true);

            for (int i = 0; i < innerProfiles.Length; i++) {
                if (innerProfiles[i].TryGetPlane(out Plane plane3)) {
                    if (!plane.IsCoplanar(plane3, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false) && innerProfiles[i].Reverse()) {
                        if (innerProfiles[i].TryGetPlane(out plane3) && !plane.IsCoplanar(plane3, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false)) {
                            return null;
                        }
                    }
                    curve = innerProfiles[i].DuplicateCurve();
                    curve.Transform(transform);
                    curve.ChangeDimension(2);
                    extrusion1.AddInnerProfile(curve);
                }
            }

            extrusion1.SetPathAndUp(from, to, vector3d);
            if (extrusion1.IsValid) {
                return extrusion1;
            }
            return null;
        }
    }
}
