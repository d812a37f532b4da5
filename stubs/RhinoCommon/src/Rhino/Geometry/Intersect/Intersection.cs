// Stand-in for RhinoCommon's Rhino.Geometry.Intersect.Intersection: exact for lines and planes; surface/surface
// only for planar surfaces (a clipped line), curve/brep only against planar faces. Anything else reports
// no intersection (no intersection kernel here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
  public static partial class Intersection
  {
    public static bool LinePlane(Line line, Plane plane, out double lineParameter)
    {
      lineParameter = RhinoMath.UnsetValue;
      double d0 = plane.DistanceTo(line.From), d1 = plane.DistanceTo(line.To);
      if (Math.Abs(d0 - d1) <= RhinoMath.ZeroTolerance * Math.Max(1, line.Length)) return false;
      lineParameter = d0 / (d0 - d1);
      return true;
    }
    public static bool PlanePlane(Plane planeA, Plane planeB, out Line intersectionLine)
    {
      intersectionLine = Line.Unset;
      var dir = Vector3d.CrossProduct(planeA.Normal, planeB.Normal);
      if (dir.Length <= RhinoMath.SqrtEpsilon) return false;
      var na = planeA.Normal; var nb = planeB.Normal;
      double da = na * (Vector3d)planeA.Origin, db = nb * (Vector3d)planeB.Origin;
      var p = (Point3d)((Vector3d.CrossProduct(nb, dir) * da + Vector3d.CrossProduct(dir, na) * db) / dir.SquareLength);
      var near = new Line(p, dir).ClosestPoint(planeA.Origin, false);
      dir.Unitize();
      intersectionLine = new Line(near, near + dir);
      return true;
    }

    static bool PlanarRect(Surface s, out Plane plane, out Interval x, out Interval y)
    {
      var srf = s is BrepFace f ? f.UnderlyingSurface() : s;
      x = srf.Domain(0); y = srf.Domain(1);
      if (srf is PlaneSurface ps) { plane = ps.Plane; return true; }
      plane = Plane.Unset;
      return false;
    }
    static bool Clip(Line line, Plane plane, Interval x, Interval y, ref double t0, ref double t1)
    {
      foreach (var (axis, iv) in new[] { (plane.XAxis, x), (plane.YAxis, y) })
      {
        double a = (line.From - plane.Origin) * axis, b = line.Direction * axis;
        if (Math.Abs(b) < 1e-14) { if (a < iv.Min - 1e-9 || a > iv.Max + 1e-9) return false; continue; }
        double s0 = (iv.Min - a) / b, s1 = (iv.Max - a) / b;
        if (s0 > s1) { var t = s0; s0 = s1; s1 = t; }
        t0 = Math.Max(t0, s0); t1 = Math.Min(t1, s1);
      }
      return t1 > t0;
    }
    public static bool SurfaceSurface(Surface surfaceA, Surface surfaceB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
    {
      intersectionCurves = new Curve[0]; intersectionPoints = new Point3d[0];
      // The tolerance argument is not used here. RhinoCommon intersects within the given
      // tolerance.
      if (!PlanarRect(surfaceA, out var pa, out var xa, out var ya) || !PlanarRect(surfaceB, out var pb, out var xb, out var yb)) return false;
      if (!PlanePlane(pa, pb, out var line)) return true;
      double t0 = double.MinValue, t1 = double.MaxValue;
      if (Clip(line, pa, xa, ya, ref t0, ref t1) && Clip(line, pb, xb, yb, ref t0, ref t1))
        intersectionCurves = new Curve[] { new LineCurve(line.PointAt(t0), line.PointAt(t1)) };
      return true;
    }

    /// <summary>Overlaps where the whole curve lies in a planar face, and points where it crosses one.</summary>
    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
    {
      var overlaps = new List<Curve>(); var points = new List<Point3d>();
      tolerance = Math.Max(tolerance, RhinoMath.ZeroTolerance);
      // Crossings are found from 32 samples and linear interpolation. For a curved curve the
      // points are therefore approximate, and two crossings between neighbouring samples can be
      // missed, unlike RhinoCommon's exact result.
      var samples = curve.SamplePoints(32);
      foreach (var face in brep.Faces)
      {
        if (!(face.UnderlyingSurface() is PlaneSurface ps)) continue;
        var plane = ps.Plane;
        var d = samples.Select(p => plane.DistanceTo(p)).ToList();
        if (d.All(x => Math.Abs(x) <= tolerance))
        {
          if (samples.All(p => FaceContains(face, p, tolerance))) overlaps.Add(curve.DuplicateCurve());
          continue;
        }
        for (int i = 0; i < samples.Count; i++)
        {
          Point3d? hit = null;
          if (Math.Abs(d[i]) <= tolerance) hit = samples[i];
          else if (i > 0 && Math.Sign(d[i]) != Math.Sign(d[i - 1]) && Math.Abs(d[i - 1]) > tolerance)
            hit = samples[i - 1] + (samples[i] - samples[i - 1]) * (d[i - 1] / (d[i - 1] - d[i]));
          if (hit.HasValue && FaceContains(face, hit.Value, tolerance) && !points.Any(q => q.DistanceTo(hit.Value) <= tolerance))
            points.Add(hit.Value);
        }
      }
      overlapCurves = overlaps.ToArray(); intersectionPoints = points.ToArray();
      return true;
    }

    /// <summary>Whether a point on a planar face's plane is inside (or on) its outer loop.</summary>
    internal static bool FaceContains(BrepFace face, Point3d p, double tolerance)
    {
      if (!(face.UnderlyingSurface() is PlaneSurface ps) || face.OuterLoop == null) return false;
      var plane = ps.Plane;
      var loop = face.OuterLoop.m_trims.SelectMany(t => { var s = face.Brep.m_trims[t].SamplePoints(16); s.RemoveAt(s.Count - 1); return s; }).ToList();
      for (int i = 0; i < loop.Count; i++)
        if (new Line(loop[i], loop[(i + 1) % loop.Count]).DistanceTo(p, true) <= tolerance) return true;
      plane.ClosestParameter(p, out var x, out var y);
      bool inside = false;
      for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
      {
        plane.ClosestParameter(loop[i], out var xi, out var yi); plane.ClosestParameter(loop[j], out var xj, out var yj);
        if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi) inside = !inside;
      }
      return inside;
    }
  }
}
