/*
 * Builds a surface that bisects the angle between two intersecting surfaces along their
 * intersection. The first intersection curve is optionally extended at both ends and divided into
 * points. At each point, a line of miterLength is laid along the sum of the two surface normals,
 * and lofting these lines gives the result. Any failed step returns null.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Soltavex.RhinoUtils
{
    public static class Surfaces
    {
        public static Surface GetMidAngleSurface(Surface srf1, Surface srf2, double tol, double miterLength, int divisions, double extensionLength)
        {
            Curve[] crvs;
            Point3d[] pts;

            if (!Intersection.SurfaceSurface(srf1, srf2, tol, out crvs, out pts))
            {
                return null;
            }

            if (crvs.Length == 0)
                return null;

            Curve intersectionCurve = crvs[0];

            if (extensionLength != 0)
                intersectionCurve = crvs[0].Extend(CurveEnd.Both, extensionLength, CurveExtensionStyle.Smooth);

            if (intersectionCurve == null)
                return null;

            Point3d[] divPts;
            // Passing true includes both ends, so divisions segments give divisions + 1 points.
            intersectionCurve.DivideByCount(divisions, true, out divPts);

            List<Curve> miterCrvLst = new List<Curve>();
            foreach (Point3d pt in divPts)
            {
                // Compute average of normals

                double u, v;
                if (!srf1.ClosestPoint(pt, out u, out v))
                {
                    return null;
                }

                double us, vs;
                if (!srf2.ClosestPoint(pt, out us, out vs))
                {
                    return null;
                }

                Vector3d n0 = srf1.NormalAt(u, v);
                Vector3d n1 = srf2.NormalAt(us, vs);

                // Adding the two normals and unitizing the sum gives the direction halfway between
                // them.
                Vector3d n = n0 + n1;
                n.Unitize();


                // The line runs half the length forward from pt, and Extend adds the other half
                // before its start, so it is centered on pt; a miterLength of 10 spans -5 to +5.
                Line miterLine = new Line(pt, n, miterLength / 2);
                miterLine.Extend(miterLength / 2, 0);

                NurbsCurve miterCrv = miterLine.ToNurbsCurve();

                miterCrvLst.Add(miterCrv);
            }

            Brep[] miterBreps = Brep.CreateFromLoft(miterCrvLst, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);

            if (miterBreps.Length == 0)
                return null;

            // Only the first surface of the first lofted Brep is returned.
            return miterBreps[0].Surfaces[0];
        }
    }
}
