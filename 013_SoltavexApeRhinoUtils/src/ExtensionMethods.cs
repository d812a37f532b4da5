using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils
{
  public static class ExtensionMethods
  {
    #region Plane

    /// <summary>
    /// Moves this plane to the input origin point.
    /// </summary>
    public static Plane Move(this Plane plane, Point3d origin)
    {
      // The copy constructor keeps the axes, so only the origin changes. The input plane is a
      // struct copy and is left as it was.
      return new Plane(plane)
      {
        Origin = origin
      };
    }

    /// <summary>
    /// Duplicates the input plane and moves the plane along the plane normal vector by the input distance.
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="distance"></param>
    /// <param name="reversedNormalDirection"></param>
    /// <returns></returns>
    public static Plane Offset(this Plane plane, double distance, bool reversedNormalDirection = false)
    {
      var newPlane = new Plane(plane);
      // The normal is unitized first so that distance is in model units whatever the normal's
      // length. For example, distance 5 on a world XY plane moves the origin to Z = 5.
      var newOrigin = new Vector3d(plane.Normal);
      newOrigin.Unitize();
      newOrigin *= distance;

      if (reversedNormalDirection)
      {
        newOrigin.Reverse();
      }
      newPlane.Origin = plane.Origin + newOrigin;
      return newPlane;
    }

    public static Plane ReversePlaneZDir(this Plane plane)
    {
      // Flipping Y while keeping X makes the new Z equal to X × (−Y). The normal therefore points
      // the other way and the plane stays right-handed.
      var reversedYAxis = plane.YAxis;
      reversedYAxis.Reverse();
      return new Plane(plane.Origin, plane.XAxis, reversedYAxis);
    }


    /// <summary>
    /// Checks if the point is above a plane ignoring the normal direction.
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    public static bool IsPointAbovePlane(this Plane plane, Point3d point)
    {
      double s = 0, t = 0;
      plane.ClosestParameter(point, out s, out t);
      Point3d pointOnPlane = plane.PointAt(s, t);
      double distPointPlane = point.DistanceTo(pointOnPlane);
      // Points closer than 0.0005 to the plane round to zero, so they count as on the plane, not
      // above it.
      if (Math.Round(distPointPlane, 3) == 0)
      {
        return false;
      }
      // The midpoint of the normal is nearer the point than the full distance only when the point
      // is on the normal's side. For example, a point 2 above has its midpoint at 1, the gap is 1
      // < 2, so it counts as above.
      Line normalLine = new Line(pointOnPlane, plane.Normal, distPointPlane / 2);
      double distPointToNormalLine = normalLine.To.DistanceTo(point);
      if (distPointToNormalLine > distPointPlane)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Compares the equation of both planes, considering the fourth position a measurement of height relative to the plane
    ///origin and not the coordinate system origin.
    ///This way, 2 planes in the same position but with different XYZ directions will be considered Coplanar.
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="testPlane"></param>
    /// <param name="tolerance"></param>
    /// <param name="ignoreFlipped"></param>
    /// <returns></returns>
    public static bool IsCoplanar(this Plane plane, Plane testPlane, double tolerance, bool ignoreFlipped = false)
    {
      if (!plane.IsValid || !testPlane.IsValid)
      {
        return false;
      }

      // Tolerance has a floor, so zero or negative values still allow for floating point noise.
      if (tolerance < 1e-12)
      {
        tolerance = 1e-12;
      }
      var eqA = plane.GetPlaneEquation();
      var eqB = testPlane.GetPlaneEquation();
      // Also comparing against the negated equation lets a plane with a reversed normal count as
      // coplanar, since its equation has every sign flipped.
      if (ignoreFlipped)
      {
        return
            (Math.Abs(eqA[0] - eqB[0]) < tolerance &&
            Math.Abs(eqA[1] - eqB[1]) < tolerance &&
            Math.Abs(eqA[2] - eqB[2]) < tolerance &&
            Math.Abs(eqA[3] - eqB[3]) < tolerance) ||
            (Math.Abs(eqA[0] + eqB[0]) < tolerance &&
            Math.Abs(eqA[1] + eqB[1]) < tolerance &&
            Math.Abs(eqA[2] + eqB[2]) < tolerance &&
            Math.Abs(eqA[3] + eqB[3]) < tolerance);
      }
      else
      {
        return
            Math.Abs(eqA[0] - eqB[0]) < tolerance &&
            Math.Abs(eqA[1] - eqB[1]) < tolerance &&
            Math.Abs(eqA[2] - eqB[2]) < tolerance &&
            Math.Abs(eqA[3] - eqB[3]) < tolerance;
      }
    }


    /// <summary>
    /// Draws the input plane in the Rhino Doc for debugging purposes.
    /// Allows for easy visual analysis of the plane.
    /// </summary>
    /// <param name="plane"></param>
    /// <param name="doc"></param>
    /// <returns></returns>
    public static int GetDebugPlane(this Plane plane, RhinoDoc doc)
    {
      // The patch is a fixed 180 by 180 units and the axes are 200 units long, in model units.
      var surface = new PlaneSurface(plane, new Interval(0, 180), new Interval(0, 180));
      var objs = new List<Guid>();
      objs.Add(doc.Objects.AddSurface(surface));

      // Draw Axis
      var xLine = new Line(plane.Origin, plane.XAxis, 200);
      var yLine = new Line(plane.Origin, plane.YAxis, 200);
      var zLine = new Line(plane.Origin, plane.ZAxis, 200);
      var attr = new Rhino.DocObjects.ObjectAttributes();
      attr.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
      attr.ObjectColor = Color.Red;
      attr.Name = "XAxis";
      objs.Add(doc.Objects.AddLine(xLine, attr));
      attr.ObjectColor = Color.Green;
      attr.Name = "YAxis";
      objs.Add(doc.Objects.AddLine(yLine, attr));
      attr.ObjectColor = Color.Blue;
      attr.Name = "ZAxis";
      objs.Add(doc.Objects.AddLine(zLine, attr));

      // Returns the index of the new group holding the surface and the three axis lines.
      return doc.Groups.Add("Plane", objs);
    }
    #endregion (Plane)


    #region Surface

    /// <summary>
    /// This function will return the centroid point of the surface and a normal at that point.
    /// </summary>
    /// <param name="srf"></param>
    /// <param name="centroid"></param>
    /// <param name="normal"></param>
    /// <returns></returns>
    public static bool GetNormalAtCentroidSurface(this Surface srf, out Point3d centroid, out Vector3d normal)
    {
      // The centroid can lie off a curved or trimmed surface, so it is projected onto the surface.
      // The returned point is that projection, not the raw centroid.
      var amp = AreaMassProperties.Compute(srf);
      centroid = Point3d.Unset;
      normal = Vector3d.Unset;
      double u, v;
      if (!srf.ClosestPoint(amp.Centroid, out u, out v))
      {
        return false;
      }

      normal = srf.NormalAt(u, v);
      centroid = srf.PointAt(u, v);

      return true;
    }


    public static Surface ExtendSurfaceAllDirections(this Surface srf, double dist, bool flipped)
    {
      var extSrf = srf;
      // Steps through the IsoStatus values from West to North, extending one side per step. Each
      // step works on the previous result. Extend returns null on failure; that side is then left
      // as it was.
      for (int i = (int)IsoStatus.West; i < (int)IsoStatus.North + 1; i++)
      {
        extSrf = extSrf.Extend((IsoStatus)i, dist, true) ?? extSrf;
      }

      if (flipped)
      {
        // Reversing direction 0 flips the surface normal.
        extSrf.Reverse(0, true);
      }

      return extSrf;
    }
    #endregion (Surface)


    #region Vector3d
    public static Vector3d SetLength(this Vector3d vector, double length, bool reverse = false)
    {
      var newVector = new Vector3d(vector);
      // A zero vector cannot be unitized, so its result is not a usable direction.
      newVector.Unitize();
      newVector *= length;
      if (reverse)
      {
        newVector.Reverse();
      }
      return newVector;
    }

    public static bool SimilarDirection(this Vector3d vector, Vector3d otherVector, double angleTolDegrees = 90)
    {
      // With the default 90 degrees, any two vectors at an acute angle count as similar.
      if (RhinoMath.ToDegrees(Vector3d.VectorAngle(vector, otherVector)) < angleTolDegrees)
      {
        return true;
      }
      return false;
    }
    #endregion (Vector3d)
  }
}
