using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
  public class Boxes
  {
    /// <summary>
    /// Number of one-degree steps tried by the short GetMinimalBoundingBox2D overload, covering 0
    /// to 99 degrees.
    /// </summary>
    static int m_rotations = 100;

    #region Get Box from Planes
    public static Box GetBox(Plane plane, List<GeometryBase> geomBaseList)
    {
      List<Point3d> corners = new List<Point3d>();

      foreach (GeometryBase geo in geomBaseList)
      {
        // Each box is measured in the plane's own frame. Its corners therefore describe a box
        // aligned to that plane.
        geo.GetBoundingBox(plane, out var minimalBox);
        corners.AddRange(minimalBox.GetCorners());
      }

      // The result fits all collected corners, aligned to the plane. An empty corner list gives no
      // usable box.
      return new Box(plane, corners);
    }

    public static Box GetBox(Plane plane, List<RhinoObject> objList)
    {
      var corners = new List<Point3d>();

      foreach (var obj in objList)
      {
        obj.Geometry.GetBoundingBox(plane, out var minimalBox);
        // Flat or empty boxes with zero volume are skipped, so planar objects add no corners here.
        if (minimalBox.Volume > 0)
        {
          corners.AddRange(minimalBox.GetCorners());
        }
      }

      return new Box(plane, corners);
    }
    /// <summary>
    /// Tries turns about the plane's Z axis and builds the box at the turn with the smallest
    /// bounding area. Step i turns i / dividingFactor degrees. For example, 100 rotations with
    /// factor 2 cover 0 to 49.5 degrees in half-degree steps. The plane is a struct copy, so
    /// rotating it does not change the caller's plane.
    /// </summary>
    public static Box GetMinimalBoundingBox2D(GeometryBase geometry, Plane plane, int minimumRotations, bool bothDirections, out double rotation, double dividingFactor = 1)
    {
      // 1. Get Rotation at Minimum Bounding Box
      rotation = GetRotationAtMinimumVolume(geometry, plane, plane.ZAxis, minimumRotations, bothDirections, dividingFactor);

      // 2. To calculate the minimal BBox, we rotate the base plane by the angle calculated in step 1.
      plane.Rotate(RhinoMath.ToRadians(rotation), plane.ZAxis);
      var geomBaseList = new List<GeometryBase>();
      geomBaseList.Add(geometry);
      return GetBox(plane, geomBaseList);
    }

    private static double GetRotationAtMinimumVolume(GeometryBase geo, Plane start_plane, Vector3d rotation_axis, int minimumRotations, bool bothDirections, double dividingFactor = 1)
    {
      // With bothDirections on, the array holds positive turns in its first half and negative
      // turns in its second half.
      var rotations = minimumRotations;
      if (bothDirections)
      {
        rotations *= 2;
      }

      var forNegative = start_plane.Clone();
      // 2. Keep track of the rotated_bounds in a list for later use.
      var rotated_volumes = new double[rotations];

      // 3. Run a parallel loop of 1 degree * number of rotations
      Parallel.For(
          0,
          minimumRotations,
          i =>
          {
            // Angle in degrees for this step. dividingFactor sets the step size.
            var rot_rad = Convert.ToDouble(i) / dividingFactor;
            // 3.1 Clone the base plane for a a new plane
            var positive_Plane = start_plane;

            // 3.2 Rotate the cloned_plane
            positive_Plane.Rotate(RhinoMath.ToRadians(rot_rad), rotation_axis);

            // 3.3 Check the Box of Bounding Box with the different planes.
            var positiveBBox = geo.GetBoundingBox(positive_Plane);

            // volume is not very useful for rotation, if we make the thinest plane extrusion, it will bring the minimum volume possible
            // 3.4 Hav a list of all the outputs from step 3.3
            rotated_volumes[i] = positiveBBox.Area;

            // The negative turn for step i is stored at i plus half the array. Index k in the
            // second half therefore stands for −(k − half) steps.
            if (bothDirections)
            {
              // If the option for bothDirections for rotation is on, do the same as above but in the negative direction.
              // 3.1 Clone the base plane for a a new plane
              var negativePlane = forNegative;

              // 3.2 Rotate the cloned_plane
              negativePlane.Rotate(-RhinoMath.ToRadians(rot_rad), rotation_axis);

              // 3.3 Check the Box of Bounding Box with the different planes.
              var negativeBBox = geo.GetBoundingBox(negativePlane);

              // 3.4 Hav a list of all the outputs from step 3.3
              rotated_volumes[i + rotations / 2] = negativeBBox.Area;
            }
          }
      );

      // 4. Find the index of the smallest volume/surface 
      var result = MinVolumeIndex(rotated_volumes);

      // Maps an index from the second half back to a negative step count before it is scaled to
      // degrees.
      if (result > minimumRotations)
      {
        result = -(result - rotations / 2);
      }

      // Converts the step count to degrees with the same factor used in the loop.
      return Convert.ToDouble(result) / dividingFactor;
    }

    /// <summary>
    /// Uses a quick 2D algorithm to find the rotation of the input plane at the input geometry minimum surface/ volume bounding box.
    /// To get a volume bounding box, input volumetric geometry.
    /// To get a surface bounding box,imput surface geometry with a Z axis to rotate about so it doesnt rotate about Z.
    /// </summary>
    /// <param name="geometry"></param>
    /// <param name="plane"></param>
    /// <returns></returns>
    public static Box GetMinimalBoundingBox2D(GeometryBase geometry, Plane plane)
    {
      // 1. Get Rotation at Minimum Bounding Box
      var rotation = GetRotationAtMinimumVolume(geometry, plane, plane.ZAxis);

      // 2. To calculate the minimal BBox, we rotate the base plane by the angle calculated in step 1.
      plane.Rotate(RhinoMath.ToRadians(rotation), plane.ZAxis);
      var geomBaseList = new List<GeometryBase>();
      geomBaseList.Add(geometry);
      return GetBox(plane, geomBaseList);
    }

    /// <summary>
    /// Here each index is also the angle in degrees, so the winning index is the rotation itself.
    /// </summary>
    private static double GetRotationAtMinimumVolume(GeometryBase geo, Plane start_plane, Vector3d rotation_axis)
    {
      // 2. Keep track of the rotated_bounds in a list for later use.
      var rotated_volumes = new double[m_rotations];

      // 3. Run a parallel loop of 1 degree * number of rotations
      Parallel.For(
          0,
          m_rotations,
          i =>
          {
            // 3.1 Clone the base plane for a a new plane
            var cloned_plane = start_plane;

            // 3.2 Rotate the cloned_plane
            cloned_plane.Rotate(RhinoMath.ToRadians(i), rotation_axis);

            // 3.3 Check the Box of Bounding Box with the different planes.
            var bounds = geo.GetBoundingBox(cloned_plane);

            // volume is not very useful for rotation, if we make the thinest plane extrusion, it will bring the minimum volume possible
            // 3.4 Hav a list of all the outputs from step 3.3
            rotated_volumes[i] = bounds.Area;
          }
      );

      // 4. Find the index of the smallest volume/surface 
      return MinVolumeIndex(rotated_volumes);
    }

    /// <summary>
    /// Get the index of the smallest value in the input array.
    /// </summary>
    /// <param name="recorded_volumes"></param>
    /// <returns></returns>
    private static int MinVolumeIndex(double[] recorded_volumes)
    {
      // Returns −1 for an empty array. Ties keep the lowest index because the test is strictly
      // less than.
      var min_rotation_index = -1;
      var min_volume = double.MaxValue;
      for (var i = 0; i < recorded_volumes.Length; ++i)
      {
        if (recorded_volumes[i] < min_volume)
        {
          min_rotation_index = i;
          min_volume = recorded_volumes[i];
        }
      }
      return min_rotation_index;
    }

    /// <summary>
    /// Takes a list of starting planes and returns the resulting bounding box
    /// of the geometry from the plane that has the smallest box.
    /// </summary>
    /// <param name="geometry"></param>
    /// <param name="planes"></param>
    /// <returns></returns>
    public static Box GetMinimumBoundingBoxFromPlanes(GeometryBase geometry, List<Plane> planes)
    {
      // Keep track of the rotated_bounds in a list for later use.
      var rotated_volumes = new double[planes.Count];

      // 3. Run a parallel loop of 1 degree * number of rotations
      Parallel.For(
          0,
          planes.Count,
          i =>
          {
            // 3.1 Clone the base plane for a a new plane
            var targetPlane = planes[i];

            // 3.2 Check the Box of Bounding Box with the different planes.
            var bounds = geometry.GetBoundingBox(targetPlane);

            // 3.3 Keep track of Bounding box size in a list for later use.
            rotated_volumes[i] = bounds.Area;
          }
      );

      // 4. Find the index of the smallest volume/surface 
      var index = MinVolumeIndex(rotated_volumes);
      // planes must not be empty. The winning plane is used as is, with no further rotation.
      return GetBox(planes[index], new List<GeometryBase>() { geometry });
    }
    #endregion
  }
}
