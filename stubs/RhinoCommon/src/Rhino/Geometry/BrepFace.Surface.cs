// Stand-in for RhinoCommon's Surface methods called on a Rhino.Geometry.BrepFace: as in Rhino, a face
// answers them as its (untrimmed) underlying surface and returns a new surface.
namespace Rhino.Geometry
{
  public partial class BrepFace
  {
    public override Surface Extend(IsoStatus edge, double extensionLength, bool smooth) => UnderlyingSurface().Extend(edge, extensionLength, smooth);
    public override Surface Reverse(int direction) => UnderlyingSurface().Reverse(direction);
  }
}
