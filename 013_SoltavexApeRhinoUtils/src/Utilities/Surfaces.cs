using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class Surfaces
    {
        /// <summary>
        /// Builds a miter surface halfway between two intersecting surfaces. It returns null when
        /// they do not intersect, when extending the intersection curve fails, when a division point
        /// has no closest point on either surface, or when the loft fails.
        /// </summary>
        public static Surface GetMidAngleSurface(Surface srf1, Surface srf2, double tol, double miterLength, int divisions, double extensionLength)
        {
            if(!Intersection.SurfaceSurface(srf1, srf2, tol, out var curves, out var points))
                return null;
            if(curves.Length == 0)
                return null;
            // Only the first intersection curve is used. Any other intersection curves are
            // ignored.
            var crv = curves[0];
            if (extensionLength != 0)
                crv = curves[0].Extend(CurveEnd.Both, extensionLength, CurveExtensionStyle.Smooth);
            if (crv == null)
                return null;
            // Passing true includes both ends. Open curves give divisions + 1 points, so each
            // miter line lines up with a section of the loft.
            crv.DivideByCount(divisions, true, out var divisionPoints);
            var surfaceCurves = new List<Curve>();
            foreach (var divisionPoint in divisionPoints)
            {
                if (!srf1.ClosestPoint(divisionPoint, out var u1, out var v1))
                    return null;
                if (!srf2.ClosestPoint(divisionPoint, out var u2, out var v2))
                    return null;
                var normal1 = srf1.NormalAt(u1, v1);
                var normal2 = srf2.NormalAt(u2, v2);
                // Adding the two normals gives the bisector between the faces. For example,
                // (0,0,1) + (1,0,0) = (1,0,1), which points at 45 degrees. If the normals are
                // exactly opposite, the sum is zero and Unitize fails.
                var tanVector = normal1 + normal2;
                tanVector.Unitize();
                var tanLine = new Line(divisionPoint, tanVector, miterLength / 2);
                // The line starts at the division point and runs miterLength/2 forward. Extending
                // the start by the same amount centres it, so the full length is miterLength.
                tanLine.Extend(miterLength / 2, 0);
                var tanCurve = tanLine.ToNurbsCurve();
                surfaceCurves.Add(tanCurve);
            }
            var midSurface = Brep.CreateFromLoft(surfaceCurves, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            if (midSurface.Length == 0)
                return null;
            return midSurface[0].Surfaces[0];
        }
    }
}
