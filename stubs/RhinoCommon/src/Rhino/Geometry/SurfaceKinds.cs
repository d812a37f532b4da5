// Stand-in for RhinoCommon's surface kind tests (Surface.IsSphere/IsCone, Extrusion.IsCylinder) and the
// one-argument Rectangle3d.CreateFromPolyline. A sphere is known by its surface class, a cylinder extrusion by its
// single circular profile without miters; recognising a cone in a general surface is kernel work: never here.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public partial class Surface
  {
    public bool IsSphere() => IsSphere(RhinoMath.ZeroTolerance);
    public bool IsSphere(double tolerance) => (this is BrepFace f ? f.UnderlyingSurface() : this) is SphereSurface;
    public bool IsCone() => IsCone(RhinoMath.ZeroTolerance);
    public bool IsCone(double tolerance) => false;
  }

  public partial class Extrusion
  {
    /// <summary>One circular profile swept square to it (no miters) is a cylinder.</summary>
    public bool IsCylinder(double tolerance) => m_profiles.Count == 1 && m_profiles[0].TryGetCircle(out _, tolerance) && !IsMiteredAtStart && !IsMiteredAtEnd;
  }

  public partial struct Rectangle3d
  {
    public static Rectangle3d CreateFromPolyline(IEnumerable<Point3d> polyline) => CreateFromPolyline(polyline, out _, out _);
  }
}
