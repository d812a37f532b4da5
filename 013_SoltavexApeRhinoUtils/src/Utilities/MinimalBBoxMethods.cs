/*
 * Collects candidate orientation planes and measures bounding boxes aligned to them. The planes
 * come either from the clipping planes on the active viewport or from a curve's G2 discontinuity
 * points, where each run of three consecutive points that is not collinear defines a plane. Before
 * searching for discontinuities, both curve methods re-express the curve in a local frame built
 * from points along it and then move it back, so the caller's curve is changed in place twice.
 * GetAlignedBBoxListThreaded takes any plane list and returns one box per plane in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class MinimalBBoxMethods
    {
        /// <summary>
        /// Copies the planes of the clipping objects that clip the active document's active
        /// viewport. Returns true when at least one plane was found; otherwise it returns false
        /// with an empty list.
        /// </summary>
        public static bool TryGetClippingPlanes(out List<Plane> clipPlanes)
        {
            bool success = false;
            clipPlanes = new List<Plane>();
            var clippingPlanes = RhinoDoc.ActiveDoc.Objects.FindClippingPlanesForViewport(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport);
            
            if (clippingPlanes.Length!=0)
            {
                foreach (Rhino.DocObjects.ClippingPlaneObject clipPlaneObj in clippingPlanes)
                {
                    clipPlanes.Add(clipPlaneObj.ClippingPlaneGeometry.Plane);
                }
            }
            
            if (clipPlanes.Count>0)
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Gets a list of planes on the given curve centroids
        /// </summary>
        /// <param name="curve">Target Curve</param>
        /// <param name="planes">out: Output</param>
        /// <returns>Returns true if Planes is > 1</returns>
        public static bool TryGetCurveBBoxPlanes(Curve curve, out List<Plane> planes)
        {
            bool success = false;

            planes = new List<Plane>();

            ////First transform the geometry so that the first three centroids are at world Coordinate System
            // This is to eliminate the big number problem.

            Plane transformPlane;

            // For a closed curve the frame's origin is the point halfway along its length. Its X
            // axis points to the point at 10% of the length, and the point at 90% fixes the XY
            // plane; for a length of 100 these points are at 50, 10 and 90.
            if (curve.IsClosed)
            {
                var pts0 = curve.PointAtLength(curve.GetLength()/10);
                var pts1 = curve.PointAtLength(curve.GetLength() - curve.GetLength()/10);
                var pts2 = curve.PointAtLength(curve.GetLength()/2);

                transformPlane = new Plane(pts2, pts0, pts1);
            }

            else
            {
                // For an open curve the origin is the midpoint of the straight chord from start to
                // end, with the same 10% and 90% points giving the axes.
                Line line = new Line(curve.PointAtStart, curve.PointAtEnd);

                Point3d pts0 = curve.PointAtLength(curve.GetLength()/10);
                Point3d pts1 = curve.PointAtLength(curve.GetLength() - curve.GetLength()/10);
                Point3d pts2 = line.PointAt(0.5);

                transformPlane = new Plane(pts2, pts0, pts1);
                // A straight open curve puts all three points on one line, so the three-point
                // plane is invalid; the fallback plane sits at the chord midpoint with its normal
                // along the chord.
                if (!transformPlane.IsValid)
                {
                    transformPlane = new Plane(pts2, line.Direction);
                }
            }

            // Re-expresses the curve in transformPlane's coordinates, so points near that origin
            // get small coordinate values while the search runs.
            var transform = Transform.ChangeBasis(Plane.WorldXY, transformPlane);
            curve.Transform(transform);

            //find the centroids of the Curve.
            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;

            List<double> discontinuities = new List<double>();

            var keepGoing = true;
            // Each successful call returns the next parameter after t0 where G2 continuity breaks,
            // and the search restarts from there. The first false result ends the loop, so the
            // parameters are collected in increasing order.
            while (keepGoing)
            {
                // Find the next discontinuity
                var d = Continuity.G2_locus_continuous; //it found kinks with normal type discontibuities.
                keepGoing = curve.GetNextDiscontinuity(d, t0, t1, out double t);

                if (RhinoMath.IsValidDouble(t))
                {
                    if (keepGoing)
                    {
                        t0 = t; // and continue searching from here
                        discontinuities.Add(t);
                    }
                }
                else
                {
                    t = 0;
                }
            }

            //transform back to original space
            transform = Transform.ChangeBasis(transformPlane, Plane.WorldXY);
            // Restores the curve's original position; the parameters found above are used on it
            // unchanged.
            curve.Transform(transform);

            List<Point3d> points = new List<Point3d>();

            foreach (double discontinuity in discontinuities)
            {
                points.Add(curve.PointAt(discontinuity));
            }


            // Each interior point i gives a plane with its origin at point i, its X axis toward
            // point i-1, and passing through point i+1. With five points this tries three planes;
            // collinear triples are skipped, and with fewer than three points nothing is tried.
            if (points.Count >= 3)
            {
                var pointA = points[0];

                for (int i = 1; i < points.Count - 1; i++)
                {
                    var pointB = points[i];
                    var pointPrevious = pointA;
                    var pointC = points[i + 1];
                    var plane = new Plane(pointB, pointPrevious, pointC);

                    if (plane.IsValid)
                    {
                        planes.Add(plane);
                    }

                    pointA = pointB;
                }
            }

            // Success needs at least two planes, so a single usable triple returns false even
            // though its plane is still in the out list.
            if (planes.Count>1)
            {
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Repeats the frame and discontinuity steps of TryGetCurveBBoxPlanes, but stores the
        /// curve's box aligned to each valid plane. The out box is set even when the returned list
        /// is empty.
        /// </summary>
        public static List<Box> GetCurveBBoxes(Curve curve, out Box initialMinBBox)
        {
            ////First transform the geometry so that the first three centroids are at world Coordinate System
            // This is to eliminate the big number problem.

            Plane transformPlane;

            if (curve.IsClosed)
            {
                var pts0 = curve.PointAtLength(curve.GetLength()/10);
                var pts1 = curve.PointAtLength(curve.GetLength() - curve.GetLength()/10);
                var pts2 = curve.PointAtLength(curve.GetLength()/2);

                transformPlane = new Plane(pts2, pts0, pts1);
            }
            else
            {
                Line line = new Line(curve.PointAtStart, curve.PointAtEnd);

                Point3d pts0 = curve.PointAtLength(curve.GetLength()/10);
                Point3d pts1 = curve.PointAtLength(curve.GetLength() - curve.GetLength()/10);
                Point3d pts2 = line.PointAt(0.5);

                transformPlane = new Plane(pts2, pts0, pts1);
                if (!transformPlane.IsValid)
                {
                    transformPlane = new Plane(pts2, line.Direction);
                }
            }

            var transform = Transform.ChangeBasis(Plane.WorldXY, transformPlane);
            curve.Transform(transform);

            //find the centroids of the Curve.
            double t0 = curve.Domain.Min;
            double t1 = curve.Domain.Max;

            List<double> discontinuities = new List<double>();

            var keepGoing = true;
            while (keepGoing)
            {
                // Find the next discontinuity
                var d = Continuity.G2_locus_continuous;
                keepGoing = curve.GetNextDiscontinuity(d, t0, t1, out double t);

                if (RhinoMath.IsValidDouble(t))
                {
                    if (keepGoing)
                    {
                        t0 = t; // and continue searching from here
                        discontinuities.Add(t);
                    }
                }
                else
                {
                    t = 0;
                }
            }

            //transform back to original space
            transform = Transform.ChangeBasis(transformPlane, Plane.WorldXY);
            curve.Transform(transform);

            List<Point3d> points = new List<Point3d>();

            foreach (double discontinuity in discontinuities)
            {

                points.Add(curve.PointAt(discontinuity));
            }

            var bboxesCurve = new List<Box>();
            // Measured after the curve is back in place and aligned to the local frame used for
            // the search.
            curve.GetBoundingBox(transformPlane, out initialMinBBox);


            if (points.Count >= 3)
            {
                var pointA = points[0];

                for (int i = 1; i < points.Count - 1; i++)
                {
                    var pointB = points[i];
                    var pointPrevious = pointA;
                    var pointC = points[i + 1];
                    var plane = new Plane(pointB, pointPrevious, pointC);


                    if (plane.IsValid)
                    {
                        // A box's extents depend only on the plane's orientation, not on its
                        // origin.
                        curve.GetBoundingBox(plane, out Box bbox);
                        bboxesCurve.Add(bbox);
                    }

                    pointA = pointB;
                }

            }

            return bboxesCurve;


        }

        // safe and real threading
        public static List<Box> GetAlignedBBoxListThreaded(GeometryBase geometry, List<Plane> planes)
        {
            Box[] alignedBBoxes = new Box[planes.Count];
            // Each iteration writes only its own array slot, so the list keeps the input plane
            // order whatever the thread scheduling. An empty plane list gives an empty list.
            System.Threading.Tasks.Parallel.For(0, planes.Count, i =>
            {
                Plane currentPlane = planes[i];
                geometry.GetBoundingBox(currentPlane, out Box remapBBox);

                alignedBBoxes[i] = remapBBox;
            });

            return alignedBBoxes.ToList();
        }
    }
}
