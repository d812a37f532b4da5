// Stand-in for the RhinoCommon solid tools that the hole features use. Offsetting a planar face,
// revolving a profile and projecting points are done here (planar faces, sampled revolutions);
// a boolean union is a kernel's work, so it returns the breps' faces together, untrimmed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Brep
  {
    /// <summary>
    /// A planar face moved along its normal by the distance (both ways with bothSides); with
    /// createSolid, the closed solid swept between the two positions. Curved faces give null.
    /// </summary>
    public static Brep CreateFromOffsetFace(BrepFace face, double offsetDistance, double offsetTolerance, bool bothSides, bool createSolid)
    {
      if (face == null || offsetDistance == 0 || !face.TryGetPlane(out var plane, Math.Max(offsetTolerance, RhinoMath.ZeroTolerance))) return null;
      var boundary = face.OuterLoop?.To3dCurve();
      if (boundary == null) return null;
      var start = bothSides ? -offsetDistance : 0;
      if (!createSolid)
      {
        var moved = face.DuplicateFace(false);
        moved.Transform(Geometry.Transform.Translation(plane.Normal * offsetDistance));
        return moved;
      }
      boundary.Transform(Geometry.Transform.Translation(plane.Normal * start));
      if (!boundary.TryGetPlane(out var curvePlane)) return null;
      double height = offsetDistance - start;
      if (curvePlane.Normal * plane.Normal < 0) height = -height;
      return Extrusion.Create(boundary, height, true)?.ToBrep();
    }

    /// <summary>The faces of all the breps in one brep, without trimming them against each other.</summary>
    public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance) => JoinBreps(breps, tolerance);
  }

  public partial class NurbsSurface
  {
    /// <summary>The profile turned about the axis through the rail's full turn, sampled in 32 steps.</summary>
    public static NurbsSurface CreateRailRevolvedSurface(Curve profile, Curve rail, Line axis, bool scaleHeight)
    {
      if (profile == null || rail == null || !axis.IsValid || axis.Length <= 0) return null;
      const int steps = 32;
      var sections = new List<Curve>();
      for (int i = 0; i <= steps; i++)
      {
        var c = profile.DuplicateCurve();
        c.Transform(Geometry.Transform.Rotation(2 * Math.PI * i / steps, axis.Direction, axis.From));
        sections.Add(c);
      }
      return new NurbsSurface(sections);
    }
  }

  public partial class Curve
  {
    /// <summary>Parameters at every segmentLength along the curve, short of its end; with includeEnds the start and end too.</summary>
    public double[] DivideByLength(double segmentLength, bool includeEnds)
    {
      double length = GetLength();
      if (segmentLength <= 0 || segmentLength > length) return null;
      var ts = new List<double>();
      if (includeEnds) ts.Add(Domain.T0);
      for (double s = segmentLength; s < length - RhinoMath.SqrtEpsilon; s += segmentLength)
        if (LengthParameter(s, out var t)) ts.Add(t);
      if (includeEnds) ts.Add(Domain.T1);
      return ts.ToArray();
    }
  }
}

namespace Rhino.Geometry.Intersect
{
  public static partial class Intersection
  {
    /// <summary>Where the lines through the points along the direction meet the breps.</summary>
    public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
    {
      var list = breps?.Where(b => b != null).ToList();
      if (list == null || points == null || !direction.Unitize()) return null;
      var box = BoundingBox.Empty;
      foreach (var b in list) box.Union(b.GetBoundingBox(true));
      var result = new List<Point3d>();
      foreach (var p in points)
      {
        var reach = box.IsValid ? box.Diagonal.Length + p.DistanceTo(box.Center) : 1.0;
        var line = new LineCurve(p - direction * reach, p + direction * reach);
        foreach (var b in list)
          if (CurveBrep(line, b, tolerance, out _, out var hits) && hits != null) result.AddRange(hits);
      }
      return result.ToArray();
    }
  }
}
