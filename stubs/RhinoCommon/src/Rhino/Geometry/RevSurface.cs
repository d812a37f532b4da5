// Stand-in for RhinoCommon's Rhino.Geometry.RevSurface and Brep.CreateFromRevSurface: a profile curve turned a
// full circle about an axis (real math). The brep is one face bounded as Rhino bounds it: the circle of the
// profile's start (edge 0), the seam (edge 1) and, unless it shrinks to a point, the circle of its end (edge 2).
// Caps are not made.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class RevSurface : Surface
  {
    Curve m_curve; Line m_axis;
    RevSurface(Curve revoluteCurve, Line axisOfRevolution) { m_curve = revoluteCurve.DuplicateCurve(); m_axis = axisOfRevolution; }
    public static RevSurface Create(Curve revoluteCurve, Line axisOfRevolution)
      => revoluteCurve != null && axisOfRevolution.IsValid && axisOfRevolution.Length > 0 ? new RevSurface(revoluteCurve, axisOfRevolution) : null;
    public Curve Curve => m_curve;
    public override bool IsValid => m_curve.IsValid && m_axis.IsValid;
    public override Interval Domain(int direction) => direction == 0 ? new Interval(0, 2 * Math.PI) : m_curve.Domain;
    public override bool IsClosed(int direction) => direction == 0;
    public override Point3d PointAt(double u, double v) => Geometry.Transform.Rotation(u, m_axis.Direction, m_axis.From) * m_curve.PointAt(v);
    internal override bool ApplyTransform(Transform xform) { m_curve.Transform(xform); m_axis.Transform(xform); return true; }
    internal override void OnDuplicated() { m_curve = m_curve.DuplicateCurve(); }

    /// <summary>The circle a point of the profile draws, starting at that point; null on the axis.</summary>
    internal Curve CircleOf(Point3d p)
    {
      var center = m_axis.ClosestPoint(p, false);
      var x = p - center;
      if (x.Length <= RhinoMath.ZeroTolerance) return null;
      var plane = new Plane(center, x, Vector3d.CrossProduct(m_axis.Direction, x));
      return new ArcCurve(new Circle(plane, x.Length));
    }

    /// <summary>A line profile not parallel to the axis makes a cone: apex where the line meets the axis, base at the far end.</summary>
    public override bool TryGetCone(out Cone cone, double tolerance)
    {
      cone = new Cone();
      if (!(m_curve.TryGetPolyline(out var pl) && pl.Count == 2)) return false;
      Point3d a = pl[0], b = pl[1];
      var dir = m_axis.Direction; dir.Unitize();
      double ra = a.DistanceTo(m_axis.ClosestPoint(a, false)), rb = b.DistanceTo(m_axis.ClosestPoint(b, false));
      if (Math.Abs(ra - rb) <= tolerance) return false;
      if (ra > rb) { var t = a; a = b; b = t; var r = ra; ra = rb; rb = r; }
      double ha = (a - m_axis.From) * dir, hb = (b - m_axis.From) * dir;
      double hApex = hb - (hb - ha) * rb / (rb - ra);
      var apex = m_axis.From + hApex * dir;
      var baseCenter = m_axis.From + hb * dir;
      cone = new Cone(new Plane(apex, baseCenter - apex), apex.DistanceTo(baseCenter), rb);
      return true;
    }
  }

  public partial class Brep
  {
    public static Brep CreateFromRevSurface(RevSurface surface, bool capStart, bool capEnd)
    {
      if (surface == null || !surface.IsValid) return null;
      var b = new Brep();
      var loop = new List<Curve>();
      var start = surface.CircleOf(surface.Curve.PointAtStart);
      var end = surface.CircleOf(surface.Curve.PointAtEnd);
      if (start != null) loop.Add(start);
      loop.Add(surface.Curve.DuplicateCurve());
      if (end != null) loop.Add(end);
      b.AddFace((Surface)surface.Duplicate(), false, new[] { loop });
      return b;
    }
  }
}
