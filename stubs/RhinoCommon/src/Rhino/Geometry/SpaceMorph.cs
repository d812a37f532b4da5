// Stand-in for RhinoCommon's Rhino.Geometry.SpaceMorph: a deformation defined by where it sends
// each point. Points are morphed; other geometry would need the kernel, so Morph leaves it and
// returns false.
namespace Rhino.Geometry
{
  public abstract partial class SpaceMorph
  {
    public double Tolerance { get; set; }

    public abstract Point3d MorphPoint(Point3d point);

    public bool Morph(GeometryBase geometry)
    {
      if (geometry is Point point)
      {
        point.Location = MorphPoint(point.Location);
        return true;
      }
      return false;
    }
  }
}
