// Stand-in for RhinoCommon's Rhino.Geometry.Hatch: a geometry kind with nothing of its own yet (the project only
// tells it apart when it replaces an object's geometry). The annotation types are in AnnotationBase.cs.
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class Hatch : GeometryBase
  {
  }
}
