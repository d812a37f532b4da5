// Stand-in for RhinoCommon's Rhino.Geometry.Surface, PlaneSurface and NurbsSurface. Plane surfaces are exact;
// NurbsSurface here is a ruled surface between section curves (what a straight loft makes). Normals and
// closest points of general surfaces come from finite differences and sampled search.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class Surface : GeometryBase
  {
    protected Surface() { }
    public override ObjectType ObjectType => ObjectType.Surface;
    public override bool HasBrepForm => true;
    public virtual Interval Domain(int direction) => new Interval(0, 1);
    /// <summary>
    /// Any subclass that does not override PointAt throws here. Then every sampling method below
    /// (grid, normal, closest point, plane test, iso curve) fails on it too, whereas RhinoCommon
    /// evaluates any surface.
    /// </summary>
    public virtual Point3d PointAt(double u, double v) => throw new NotSupportedException("Surface.PointAt on the base class");
    public virtual bool IsClosed(int direction) => false;

    internal IEnumerable<Point3d> GridPoints(int n)
    {
      var du = Domain(0); var dv = Domain(1);
      for (int i = 0; i <= n; i++)
        for (int j = 0; j <= n; j++) yield return PointAt(du.ParameterAt((double)i / n), dv.ParameterAt((double)j / n));
    }
    internal override IEnumerable<Point3d> BoundingPoints() => GridPoints(16);

    /// <summary>
    /// The normal is the cross product of finite differences with a step of a millionth of each
    /// domain's length, clamped into the domain at the edges. It is not the exact derivative that
    /// RhinoCommon evaluates.
    /// </summary>
    public virtual Vector3d NormalAt(double u, double v)
    {
      var du = Domain(0); var dv = Domain(1);
      double hu = Math.Max(Math.Abs(du.Length) * 1e-6, 1e-12), hv = Math.Max(Math.Abs(dv.Length) * 1e-6, 1e-12);
      double u0 = Math.Max(du.Min, u - hu), u1 = Math.Min(du.Max, u + hu), v0 = Math.Max(dv.Min, v - hv), v1 = Math.Min(dv.Max, v + hv);
      var su = PointAt(u1, v) - PointAt(u0, v); var sv = PointAt(u, v1) - PointAt(u, v0);
      var n = Vector3d.CrossProduct(su, sv); n.Unitize();
      return n;
    }
    /// <summary>
    /// Always returns true here. It runs a 25 by 25 grid search, then 60 rounds of pattern search
    /// that halve the step when no neighbour is closer, so the answer is approximate. RhinoCommon
    /// solves for the closest point and can report failure.
    /// </summary>
    public virtual bool ClosestPoint(Point3d testPoint, out double u, out double v)
    {
      var du = Domain(0); var dv = Domain(1); const int n = 24;
      double bu = du.T0, bv = dv.T0, best = double.MaxValue;
      for (int i = 0; i <= n; i++)
        for (int j = 0; j <= n; j++)
        {
          double uu = du.ParameterAt((double)i / n), vv = dv.ParameterAt((double)j / n);
          double d = PointAt(uu, vv).DistanceToSquared(testPoint);
          if (d < best) { best = d; bu = uu; bv = vv; }
        }
      double su = du.Length / n, sv = dv.Length / n;
      for (int k = 0; k < 60; k++)
      {
        bool moved = false;
        foreach (var (a, b) in new[] { (su, 0.0), (-su, 0.0), (0.0, sv), (0.0, -sv) })
        {
          double uu = RhinoMath.Clamp(bu + a, du.Min, du.Max), vv = RhinoMath.Clamp(bv + b, dv.Min, dv.Max);
          double d = PointAt(uu, vv).DistanceToSquared(testPoint);
          if (d < best) { best = d; bu = uu; bv = vv; moved = true; }
        }
        if (!moved) { su *= 0.5; sv *= 0.5; }
      }
      u = bu; v = bv;
      return true;
    }
    public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);
    public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
    public virtual bool TryGetPlane(out Plane plane, double tolerance)
    {
      var du = Domain(0); var dv = Domain(1);
      var p = new Plane(PointAt(du.Mid, dv.Mid), NormalAt(du.Mid, dv.Mid));
      plane = Plane.Unset;
      if (!p.IsValid) return false;
      var pts = GridPoints(8).ToList();
      double tol = Math.Max(tolerance, 1e-9 * new BoundingBox(pts).Diagonal.Length);
      if (!pts.All(q => Math.Abs(p.DistanceTo(q)) <= tol)) return false;
      plane = p;
      return true;
    }
    /// <summary>
    /// Null unless a class overrides it (here PlaneSurface does), whereas RhinoCommon extends
    /// general surfaces.
    /// </summary>
    public virtual Surface Extend(IsoStatus edge, double extensionLength, bool smooth) => null;
    public virtual Surface Reverse(int direction) => null;
    public Surface Reverse(int direction, bool inPlace)
    {
      if (!inPlace) return Reverse(direction);
      return ReverseInPlace(direction) ? this : null;
    }
    internal virtual bool ReverseInPlace(int direction) => false;
    /// <summary>
    /// Here a 33-point polyline through samples; RhinoCommon returns the exact iso curve.
    /// </summary>
    public virtual Curve IsoCurve(int direction, double constantParameter)
    {
      var d = Domain(direction == 0 ? 0 : 1); var pts = new List<Point3d>();
      for (int i = 0; i <= 32; i++) { double s = d.ParameterAt(i / 32.0); pts.Add(direction == 0 ? PointAt(s, constantParameter) : PointAt(constantParameter, s)); }
      return NurbsCurve.CreateFromPolyline(pts);
    }
    public virtual Brep ToBrep() => Brep.CreateFromSurface(this);
    /// <summary>
    /// Null unless a class overrides it, whereas RhinoCommon converts any surface to NURBS.
    /// </summary>
    public virtual NurbsSurface ToNurbsSurface() => null;

    /// <summary>The surface swept by the curve along the direction (a ruled surface).</summary>
    public static Surface CreateExtrusion(Curve profile, Vector3d direction)
    {
      if (profile == null || !direction.IsValid || direction.IsZero) return null;
      var moved = profile.DuplicateCurve(); moved.Translate(direction);
      return NurbsSurface.CreateRuledSurface(profile, moved);
    }
  }

  [Serializable]
  public partial class PlaneSurface : Surface
  {
    Plane m_plane; Interval m_x, m_y;
    public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { m_plane = plane; m_x = xExtents; m_y = yExtents; }
    public Plane Plane => m_plane;
    public override Interval Domain(int direction) => direction == 0 ? m_x : m_y;
    public override bool IsValid => m_plane.IsValid && m_x.IsIncreasing && m_y.IsIncreasing;
    public override Point3d PointAt(double u, double v) => m_plane.PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) => m_plane.Normal;
    internal override IEnumerable<Point3d> BoundingPoints() => new[] { PointAt(m_x.T0, m_y.T0), PointAt(m_x.T1, m_y.T0), PointAt(m_x.T1, m_y.T1), PointAt(m_x.T0, m_y.T1) };
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
    {
      m_plane.ClosestParameter(testPoint, out u, out v);
      u = RhinoMath.Clamp(u, m_x.Min, m_x.Max); v = RhinoMath.Clamp(v, m_y.Min, m_y.Max);
      return true;
    }
    public override bool TryGetPlane(out Plane plane, double tolerance) { plane = m_plane; return m_plane.IsValid; }
    internal override bool ApplyTransform(Transform xform)
    {
      var o = xform * m_plane.Origin; var px = xform * m_plane.PointAt(1, 0); var py = xform * m_plane.PointAt(0, 1);
      var p = new Plane(o, px - o, py - o);
      if (!p.IsValid) return false;
      double sx = o.DistanceTo(px), sy = o.DistanceTo(py);
      m_plane = p; m_x = m_x * sx; m_y = m_y * sy;
      return true;
    }
    public override Surface Extend(IsoStatus edge, double extensionLength, bool smooth)
    {
      var x = m_x; var y = m_y;
      switch (edge)
      {
        case IsoStatus.West: x = new Interval(x.T0 - extensionLength, x.T1); break;
        case IsoStatus.East: x = new Interval(x.T0, x.T1 + extensionLength); break;
        case IsoStatus.South: y = new Interval(y.T0 - extensionLength, y.T1); break;
        case IsoStatus.North: y = new Interval(y.T0, y.T1 + extensionLength); break;
        default: return null;
      }
      return new PlaneSurface(m_plane, x, y);
    }
    public override Surface Reverse(int direction) { var s = (PlaneSurface)Duplicate(); return s.ReverseInPlace(direction) ? s : null; }
    /// <summary>Reversing a direction negates that axis and the normal.</summary>
    internal override bool ReverseInPlace(int direction)
    {
      var p = m_plane;
      if (direction == 0) { p.XAxis = -p.XAxis; m_x = new Interval(-m_x.T1, -m_x.T0); }
      else { p.YAxis = -p.YAxis; m_y = new Interval(-m_y.T1, -m_y.T0); }
      p.ZAxis = -p.ZAxis; m_plane = p;
      return true;
    }
    public override Curve IsoCurve(int direction, double constantParameter)
      => direction == 0 ? new LineCurve(PointAt(m_x.T0, constantParameter), PointAt(m_x.T1, constantParameter)) : (Curve)new LineCurve(PointAt(constantParameter, m_y.T0), PointAt(constantParameter, m_y.T1));
  }

  /// <summary>Here: the ruled surface through section curves (u along the curves, v across them, one unit per section).</summary>
  [Serializable]
  public partial class NurbsSurface : Surface
  {
    List<Curve> m_sections;
    internal NurbsSurface(IEnumerable<Curve> sections) { m_sections = sections.Select(c => c.DuplicateCurve()).ToList(); }
    public static NurbsSurface CreateRuledSurface(Curve curveA, Curve curveB) => curveA == null || curveB == null ? null : new NurbsSurface(new[] { curveA, curveB });
    public override Interval Domain(int direction) => direction == 0 ? new Interval(0, 1) : new Interval(0, m_sections.Count - 1);
    public override bool IsValid => m_sections.Count >= 2;
    public override Point3d PointAt(double u, double v)
    {
      int i = (int)Math.Floor(v); if (i < 0) i = 0; if (i > m_sections.Count - 2) i = m_sections.Count - 2;
      double s = v - i;
      var a = m_sections[i]; var b = m_sections[i + 1];
      var pa = a.PointAt(a.Domain.ParameterAt(u)); var pb = b.PointAt(b.Domain.ParameterAt(u));
      return pa + s * (pb - pa);
    }
    internal override bool ApplyTransform(Transform xform) => m_sections.All(c => c.Transform(xform));
    internal override void OnDuplicated() { m_sections = m_sections.Select(c => c.DuplicateCurve()).ToList(); }
    public override Surface Reverse(int direction) { var s = (NurbsSurface)Duplicate(); return s.ReverseInPlace(direction) ? s : null; }
    internal override bool ReverseInPlace(int direction)
    {
      if (direction == 0) foreach (var c in m_sections) c.Reverse();
      else m_sections.Reverse();
      return true;
    }
    public override NurbsSurface ToNurbsSurface() => (NurbsSurface)Duplicate();
  }
}
