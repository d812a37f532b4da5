// Stand-in for RhinoCommon's Rhino.Geometry.Extrusion: profiles in the path's local frame swept along a straight
// path, with Rhino's rules for miter normals. ToBrep builds real planar faces (curved profiles are sampled).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class Extrusion : Surface
  {
    List<Curve> m_profiles = new List<Curve>();
    Point3d m_from = Point3d.Unset, m_to = Point3d.Unset; Vector3d m_up = Vector3d.Unset;
    Vector3d m_n0 = Vector3d.ZAxis, m_n1 = Vector3d.ZAxis;
    bool m_cap;
    const double MinimumMiterNz = 1.0 / 64.0;

    public Extrusion() { }
    public override ObjectType ObjectType => ObjectType.Extrusion;
    public override bool IsValid => m_profiles.Count > 0 && m_from.IsValid && m_to.IsValid && m_from != m_to && m_up.IsValid;
    public Point3d PathStart => m_from;
    public Point3d PathEnd => m_to;
    public Vector3d PathTangent { get { var d = m_to - m_from; d.Unitize(); return d; } }
    public LineCurve PathLineCurve() => new LineCurve(m_from, m_to);
    public int ProfileCount => m_profiles.Count;
    public bool IsCappedAtBottom => m_cap && m_profiles.Count > 0 && m_profiles[0].IsClosed;
    public bool IsCappedAtTop => IsCappedAtBottom;
    public bool IsSolid => IsCappedAtBottom;
    public bool IsMiteredAtStart => m_n0 != Vector3d.ZAxis;
    public bool IsMiteredAtEnd => m_n1 != Vector3d.ZAxis;
    /// <summary>Miter plane normal in the profile's frame; ignored unless its z exceeds 1/64 (as in Rhino).</summary>
    public Vector3d MiterPlaneNormalAtStart { get => m_n0; set => SetMiter(ref m_n0, value); }
    public Vector3d MiterPlaneNormalAtEnd { get => m_n1; set => SetMiter(ref m_n1, value); }
    static void SetMiter(ref Vector3d field, Vector3d n)
    {
      if (!n.IsValid || n.Z <= MinimumMiterNz || n.Length <= RhinoMath.ZeroTolerance) return;
      if (Math.Abs(n.X) <= RhinoMath.SqrtEpsilon && Math.Abs(n.Y) <= RhinoMath.SqrtEpsilon) n = Vector3d.ZAxis; else n.Unitize();
      field = n;
    }

    public bool SetOuterProfile(Curve outerProfile, bool cap)
    {
      if (outerProfile == null) return false;
      var c = outerProfile.DuplicateCurve();
      if (m_profiles.Count == 0) m_profiles.Add(c); else m_profiles[0] = c;
      m_cap = cap && c.IsClosed;
      return true;
    }
    public bool AddInnerProfile(Curve innerProfile)
    {
      if (innerProfile == null || m_profiles.Count == 0 || !innerProfile.IsClosed || !m_profiles[0].IsClosed) return false;
      m_profiles.Add(innerProfile.DuplicateCurve());
      return true;
    }
    public bool SetPathAndUp(Point3d a, Point3d b, Vector3d up)
    {
      var d = b - a;
      if (!a.IsValid || !b.IsValid || d.IsTiny() || !up.IsValid || up.IsTiny()) return false;
      d.Unitize(); var u = up; u.Unitize();
      if (Math.Abs(d * u) > RhinoMath.SqrtEpsilon) return false;
      m_from = a; m_to = b; m_up = u;
      return true;
    }

    /// <summary>Frame at the path start: Z along the path, Y the up vector, X = Y × Z.</summary>
    Plane Frame(double s)
    {
      var z = PathTangent; var y = m_up;
      var o = m_from + s * (m_to - m_from);
      return new Plane(o, Vector3d.CrossProduct(y, z), y);
    }
    Transform ProfileToWorld(double s)
    {
      var t = Frame(s).ToWorld();
      var n = s <= 0 ? m_n0 : s >= 1 ? m_n1 : Vector3d.ZAxis;
      if (n == Vector3d.ZAxis) return t;
      var shear = Geometry.Transform.Identity; shear.M20 = -n.X / n.Z; shear.M21 = -n.Y / n.Z; shear.M22 = 0;
      return t * shear;
    }
    public Curve Profile3d(int profileIndex, double s)
    {
      if (profileIndex < 0 || profileIndex >= m_profiles.Count || !IsValid) return null;
      var c = m_profiles[profileIndex].DuplicateCurve();
      c.Transform(ProfileToWorld(s));
      return c;
    }
    /// <summary>
    /// The component type is ignored, so the profile is always placed at the path start.
    /// RhinoCommon places it at the path end for a top-profile component.
    /// </summary>
    public Curve Profile3d(ComponentIndex ci) => Profile3d(ci.Index, 0);

    public override Interval Domain(int direction) => direction == 0 ? (m_profiles.Count > 0 ? m_profiles[0].Domain : new Interval(0, 1)) : new Interval(0, m_from.DistanceTo(m_to));
    public override Point3d PointAt(double u, double v)
    {
      double len = m_from.DistanceTo(m_to);
      return ProfileToWorld(len > 0 ? v / len : 0) * m_profiles[0].PointAt(u);
    }
    internal override IEnumerable<Point3d> BoundingPoints()
    {
      if (!IsValid) yield break;
      foreach (var s in new[] { 0.0, 1.0 }) foreach (var p in Profile3d(0, s).SamplePoints(32)) yield return p;
    }
    internal override bool ApplyTransform(Transform xform)
    {
      var f = Frame(0);
      var a = xform * m_from; var b = xform * m_to; var x = xform * (m_from + f.XAxis); var up = xform * m_up;
      double scale = a.DistanceTo(x);
      if (Math.Abs(scale - 1) > 1e-12) { var sc = Geometry.Transform.Scale(Point3d.Origin, scale); foreach (var c in m_profiles) c.Transform(sc); }
      up.Unitize();
      m_from = a; m_to = b; m_up = up;
      return true;
    }
    internal override void OnDuplicated() { m_profiles = m_profiles.Select(c => c.DuplicateCurve()).ToList(); }

    public static Extrusion Create(Curve planarCurve, double height, bool cap)
    {
      if (planarCurve == null || height == 0 || !planarCurve.TryGetPlane(out var plane)) return null;
      var profile = planarCurve.DuplicateCurve();
      profile.Transform(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane));
      var e = new Extrusion();
      if (!e.SetOuterProfile(profile, cap) || !e.SetPathAndUp(plane.Origin, plane.Origin + plane.Normal * height, plane.YAxis)) return null;
      return e;
    }

    public override Brep ToBrep() => ToBrep(false);
    /// <summary>Planar side faces (one per profile segment) and, when capped, the two end faces.</summary>
    public Brep ToBrep(bool splitKinkyFaces)
    {
      // The splitKinkyFaces argument is ignored. This stub always builds one flat face per
      // polyline segment, and a curved profile becomes 16 sampled facets. RhinoCommon instead
      // gives exact side surfaces and splits at kinks only on request.
      if (!IsValid) return null;
      var brep = new Brep();
      var bottoms = new List<List<Point3d>>(); var tops = new List<List<Point3d>>();
      for (int i = 0; i < m_profiles.Count; i++)
      {
        var prof = m_profiles[i].DuplicateCurve();
        var orient = prof.ClosedCurveOrientation(Vector3d.ZAxis);
        if ((i == 0 && orient == CurveOrientation.Clockwise) || (i > 0 && orient == CurveOrientation.CounterClockwise)) prof.Reverse();
        var pts = prof.TryGetPolyline(out var pl) ? pl.ToList() : prof.SamplePoints(16);
        var bottom = pts.Select(p => ProfileToWorld(0) * p).ToList();
        var top = pts.Select(p => ProfileToWorld(1) * p).ToList();
        for (int k = 0; k < pts.Count - 1; k++)
          brep.AddPlanarFace(new[] { bottom[k], bottom[k + 1], top[k + 1], top[k] });
        bottoms.Add(bottom); tops.Add(top);
      }
      if (IsCappedAtBottom)
      {
        var rev = bottoms.Select(l => { var r = new List<Point3d>(l); r.Reverse(); return (IList<Point3d>)r; }).ToList();
        brep.AddPlanarFace(rev[0], rev.Skip(1));
        brep.AddPlanarFace(tops[0], tops.Skip(1).Cast<IList<Point3d>>());
      }
      return brep;
    }
  }
}
