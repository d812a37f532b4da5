// Stand-in for RhinoCommon's Surface.TryGetCone, TryGetSphere and TryGetFiniteCylinder: surfaces made as a
// cone, a sphere or a circle extruded along a line answer with their shape; every other surface answers false.
using System;

namespace Rhino.Geometry
{
  public partial class Surface
  {
    public bool TryGetCone(out Cone cone) => TryGetCone(out cone, RhinoMath.ZeroTolerance);
    public virtual bool TryGetCone(out Cone cone, double tolerance) { cone = new Cone(); return false; }
    public bool TryGetSphere(out Sphere sphere) => TryGetSphere(out sphere, RhinoMath.ZeroTolerance);
    public virtual bool TryGetSphere(out Sphere sphere, double tolerance) { sphere = new Sphere(); return false; }
    public virtual bool TryGetFiniteCylinder(out Cylinder cylinder, double tolerance) { cylinder = new Cylinder(); return false; }
  }

  public partial class SphereSurface
  {
    public override bool TryGetSphere(out Sphere sphere, double tolerance) { sphere = m_sphere; return true; }
  }

  public partial class Extrusion
  {
    /// <summary>A single circular profile: the cylinder stands on the path start's frame, Height2 the path length.</summary>
    public override bool TryGetFiniteCylinder(out Cylinder cylinder, double tolerance)
    {
      cylinder = new Cylinder();
      if (!IsValid || m_profiles.Count != 1 || !Profile3d(0, 0).TryGetCircle(out var circle, Math.Max(tolerance, RhinoMath.ZeroTolerance))) return false;
      var plane = Frame(0); plane.Origin = circle.Center;
      cylinder = new Cylinder(new Circle(plane, circle.Radius), m_from.DistanceTo(m_to));
      return true;
    }

    /// <summary>A pipe around the cylinder's axis between its two radii (the smaller one the inside).</summary>
    public static Extrusion CreatePipeExtrusion(Cylinder cylinder, double otherRadius, bool capTop, bool capBottom)
    {
      if (!cylinder.IsValid || cylinder.Height1 == cylinder.Height2 || otherRadius <= 0 || otherRadius == cylinder.Radius) return null;
      var p = cylinder.BasePlane;
      var e = new Extrusion();
      double outer = Math.Max(cylinder.Radius, otherRadius), inner = Math.Min(cylinder.Radius, otherRadius);
      if (!e.SetOuterProfile(new ArcCurve(new Circle(Plane.WorldXY, outer)), capTop || capBottom)) return null;
      e.AddInnerProfile(new ArcCurve(new Circle(Plane.WorldXY, inner)));
      if (!e.SetPathAndUp(p.Origin + cylinder.Height1 * p.ZAxis, p.Origin + cylinder.Height2 * p.ZAxis, p.YAxis)) return null;
      return e;
    }
  }

  public partial struct Sphere
  {
    Plane m_equator;
    /// <summary>A sphere about the plane's origin; its poles lie along the plane's Z axis.</summary>
    public Sphere(Plane equatorialPlane, double radius) : this(equatorialPlane.Origin, radius) { m_equator = equatorialPlane; }
    Vector3d PoleAxis => m_equator.IsValid ? m_equator.ZAxis : Vector3d.ZAxis;
    public Point3d NorthPole => Center + Radius * PoleAxis;
    public Point3d SouthPole => Center - Radius * PoleAxis;
  }
}
