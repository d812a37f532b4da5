// Stand-in for RhinoCommon's Rhino.Geometry.RegionContainment: how the regions of two closed planar curves lie.
namespace Rhino.Geometry
{
  public enum RegionContainment { Disjoint = 0, MutualIntersection = 1, AInsideB = 2, BInsideA = 3 }
}
