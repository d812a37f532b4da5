// Stand-in for RhinoCommon's GetPoint.Constrain(Surface, bool): a planar surface constrains picked points to its
// plane; other surfaces leave points unconstrained.
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public partial class GetPoint
  {
    public bool Constrain(Surface surface, bool allowPickingPointOffObject) => surface != null && (!surface.TryGetPlane(out var plane) || Constrain(plane, false));
  }
}
