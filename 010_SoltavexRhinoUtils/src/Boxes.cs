using System.Collections.Generic;
using System.Threading.Tasks;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino;
using System.Linq;
using Rhino.Input.Custom;
using Rhino.Commands;

namespace Soltavex.RhinoUtils
{
    /// <summary>
    /// Bounding box and minimal-area box helpers.
    /// </summary>
    public class Boxes
    {
        #region Fields

        /// <summary>
        /// Number of one-degree steps tried, so rotations run from 0 to 99 degrees.
        /// </summary>
        private static int m_rotations = 100;

        /// <summary>
        /// Corners of each object's box in plane coordinates are gathered into one box enclosing
        /// all of them.
        /// </summary>
        public static Box GetBox(Plane plane, List<GeometryBase> geomBaseList)
        {
            var points = new List<Point3d>();
            foreach (var geomBase in geomBaseList)
            {
                geomBase.GetBoundingBox(plane, out Box box);
                points.AddRange(box.GetCorners());
            }
            return new Box(plane, points);
        }
        public static Box GetBox(Plane plane, List<RhinoObject> objList)
        {
            var points = new List<Point3d>();
            foreach (var obj in objList)
            {
                obj.Geometry.GetBoundingBox(plane, out Box box); //Get bounding box of each object
                // Flat or empty boxes, with zero volume, are left out, so planar objects add no
                // corners.
                if (box.Volume > 0)
                    points.AddRange(box.GetCorners());
            }
            return new Box(plane, points);
        }

        /// <summary>
        /// Rotates the plane about its own Z axis to the best one-degree step and boxes the
        /// geometry in it.
        /// </summary>
        public static Box GetMinimalBoundingBox2D(GeometryBase geometry, Plane plane)
        {
             // Get the rotation at which the bounding box will have the lowest volume
            double rot = GetRotationAtMinimumVolume(geometry, plane, plane.ZAxis);
            plane.Rotate(RhinoMath.ToRadians(rot), plane.ZAxis);

            var geos = new List<GeometryBase>();

            geos.Add(geometry);

            // Get the bounding box with the rotated plane
            return GetBox(plane, geos);
        }

        #region Rotation
        // Rotate the plane and continually check for the best rotation with the lowest volume
        static double GetRotationAtMinimumVolume(GeometryBase geo, Plane start_plane, Vector3d rotation_axis)
        {
            double[] rotated_volumes = new double[m_rotations];

            // Each iteration writes only its own slot, so the parallel loop needs no locking.
            Parallel.For(0, m_rotations, (i) =>
            {
                // Plane is a struct, so each iteration rotates its own copy of start_plane.
                var rot_plane = start_plane;
                // Rotate by I degrees
                rot_plane.Rotate(RhinoMath.ToRadians(i), rotation_axis);
                BoundingBox box = geo.GetBoundingBox(rot_plane);
                // Record the area of this box
                rotated_volumes[i] = box.Area;
            });

            // Get the index of the rotation with the minimum volume
            return MinVolumeIndex(rotated_volumes);
        }

        // Gets the index of the minimum volume from an array of volumes
        static int MinVolumeIndex(double[] recorded_volumes)
        {
            // Returns -1 for an empty array; ties keep the lowest index.
            int index = -1;
            double smallest_volume = double.MaxValue;

            for (int i = 0; i < recorded_volumes.Length; i++)
                if (recorded_volumes[i] < smallest_volume)
                {
                    index = i;
                    smallest_volume = recorded_volumes[i];
                }
            return index;
        }
        #endregion
        #endregion
    }
}
