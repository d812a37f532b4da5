/*
 * Builds Rhino Extrusion objects from a planar outer profile and optional planar inner profiles,
 * extruded along the normal of the outer profile's plane for a given height. A second overload
 * also cuts the ends with miter planes. Both overloads map the profiles from their plane into
 * world XY with a change of basis, flatten them to 2D, and set the path upward from the plane
 * origin with the plane's Y axis as the up direction. Failed geometric checks return null rather
 * than throwing.
 */
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Linq;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    public static class Extrusions {
        /// <summary>
        /// Returns null when the outer profile is missing or not planar, when the height is not
        /// above 1E-12, or when the assembled extrusion is invalid. Inner profiles that are not
        /// planar are skipped rather than rejected.
        /// </summary>
        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height) {
            if (outerProfile == null || height <= 1E-12) {
                return null;
            }
            if (!outerProfile.TryGetPlane(out Plane plane)) {
                return null;
            }
            // The path runs from the plane origin along the plane's Z axis, so for a height of 5
            // it ends 5 units from the origin along the normal.
            Line line = new Line() {
                From = plane.PointAt(0, 0, 0),
                To = plane.PointAt(0, 0, height)
            };
            if (!line.IsValid || line.Length <= 1E-12) {
                return null;
            }

            Vector3d upVector = plane.YAxis;
            Vector3d deltaVector = line.To - line.From;
            deltaVector.Unitize();
            // Rejects an up vector that is invalid, not unit length, or not perpendicular to the
            // path within SqrtEpsilon.
            if (!upVector.IsValid || !upVector.IsUnitVector || Math.Abs(upVector * deltaVector) > RhinoMath.SqrtEpsilon) {
                return null;
            }

            // Maps the profile plane onto world XY so the profiles lie at z = 0 and
            // ChangeDimension(2) drops only a zero coordinate.
            Transform transform = Transform.ChangeBasis(Plane.WorldXY, plane);
            Curve curve = outerProfile.DuplicateCurve();
            curve.Transform(transform);
            curve.ChangeDimension(2);
            Extrusion extrusion = new Extrusion();
            extrusion.SetOuterProfile(curve, true);

            for (int i = 0; i < innerProfiles.Length; i++) {
                if (innerProfiles[i].TryGetPlane(out Plane innerPlane)) {
                    // An inner profile that is not coplanar with the outer plane at model
                    // tolerance is reversed and tested again, and a second failure refuses the
                    // whole extrusion. Reverse changes the caller's curve in place.
                    if (!plane.IsCoplanar(innerPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false) && innerProfiles[i].Reverse()) {
                        if (innerProfiles[i].TryGetPlane(out innerPlane) && !plane.IsCoplanar(innerPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false)) {
                            return null;
                        }
                    }
                    curve = innerProfiles[i].DuplicateCurve();
                    curve.Transform(transform);
                    curve.ChangeDimension(2);
                    extrusion.AddInnerProfile(curve);
                }
            }
            // Path and up vector are set only after all profiles have been added.
            extrusion.SetPathAndUp(line.From, line.To, upVector);
            if (extrusion.IsValid) {
                return extrusion;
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

            Vector3d upVector = plane.YAxis;
            Vector3d deltaVector = line.To - line.From;
            deltaVector.Unitize();
            if (!upVector.IsValid || !upVector.IsUnitVector || Math.Abs(upVector * deltaVector) > RhinoMath.SqrtEpsilon) {
                return null;
            }

            Transform transform = Transform.ChangeBasis(Plane.WorldXY, plane);
            Curve curve = outerProfile.DuplicateCurve();
            // Unlike the plain overload, the copy of the outer profile is reversed before it is
            // mapped into world XY.
            curve.Reverse();
            curve.Transform(transform);
            curve.ChangeDimension(2);
            Extrusion extrusion = new Extrusion();
            Point3d from = line.From, to = line.To;
            // Each end point moves to where the path line meets its miter plane; if the
            // intersection fails, that end keeps its unmitered point.
            if (Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterStart, out double startParameter)) {
                from = line.PointAt(startParameter);
            }
            if (Rhino.Geometry.Intersect.Intersection.LinePlane(line, miterEnd, out double endParameter)) {
                to = line.PointAt(endParameter);
            }

            Plane startMiterPlane = miterStart;
            Plane endMiterPlane = miterEnd;
            // Keeps the path running upward in world Z by swapping which miter plane belongs to
            // which end. This relies on startParameter and endParameter having been set by the
            // intersections above.
            if (from.Z > to.Z) {
                startMiterPlane = miterEnd;
                endMiterPlane = miterStart;
                from = line.PointAt(endParameter);
                to = line.PointAt(startParameter);
            }

            // The miter planes are moved into the same world-XY frame as the profiles, so their
            // normals are compared against world Z.
            startMiterPlane.Transform(transform);
            endMiterPlane.Transform(transform);
            extrusion.MiterPlaneNormalAtStart = startMiterPlane.Normal;
            // A normal that is not along world Z (its angle in radians, rounded to 3 decimals, is
            // nonzero) must make the extrusion report a start miter. Otherwise the plane is
            // flipped and tried once more, and a second failure returns null. For example, an
            // angle of 0.0004 rounds to 0 and is accepted unchanged.
            if (Math.Round(Vector3d.VectorAngle(startMiterPlane.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion.IsMiteredAtStart) {
                startMiterPlane.Flip();
                extrusion.MiterPlaneNormalAtStart = startMiterPlane.Normal;
                if (Math.Round(Vector3d.VectorAngle(startMiterPlane.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion.IsMiteredAtStart) {
                    return null;
                }
            }

            // The end plane goes through the same flip-and-retry test.
            extrusion.MiterPlaneNormalAtEnd = endMiterPlane.Normal;
            if (Math.Round(Vector3d.VectorAngle(endMiterPlane.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion.IsMiteredAtEnd) {
                endMiterPlane.Flip();
                extrusion.MiterPlaneNormalAtEnd = endMiterPlane.Normal;
                if (Math.Round(Vector3d.VectorAngle(endMiterPlane.Normal, Plane.WorldXY.ZAxis), 3) != 0 && !extrusion.IsMiteredAtEnd) {
                    return null;
                }
            }
            extrusion.SetOuterProfile(curve, true);

            for (int i = 0; i < innerProfiles.Length; i++) {
                if (innerProfiles[i].TryGetPlane(out Plane innerPlane)) {
                    if (!plane.IsCoplanar(innerPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false) && innerProfiles[i].Reverse()) {
                        if (innerProfiles[i].TryGetPlane(out innerPlane) && !plane.IsCoplanar(innerPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false)) {
                            return null;
                        }
                    }
                    curve = innerProfiles[i].DuplicateCurve();
                    curve.Transform(transform);
                    curve.ChangeDimension(2);
                    extrusion.AddInnerProfile(curve);
                }
            }

            // The path uses the mitered and possibly swapped end points, while the up vector stays
            // the profile plane's Y axis.
            extrusion.SetPathAndUp(from, to, upVector);
            if (extrusion.IsValid) {
                return extrusion;
            }
            return null;
        }
    }
}
