// Stand-in for RhinoCommon's Arc equality: two arcs are equal when plane, radius and angle interval are.
namespace Rhino.Geometry
{
  public partial struct Arc : System.IEquatable<Arc>
  {
    public static bool operator ==(Arc a, Arc b) => a.Plane == b.Plane && a.Radius == b.Radius && a.AngleDomain == b.AngleDomain;
    public static bool operator !=(Arc a, Arc b) => !(a == b);
    public bool Equals(Arc other) => this == other;
    public override bool Equals(object obj) => obj is Arc a && this == a;
    public override int GetHashCode() => Plane.GetHashCode() ^ Radius.GetHashCode() ^ AngleDomain.GetHashCode();
  }
}
