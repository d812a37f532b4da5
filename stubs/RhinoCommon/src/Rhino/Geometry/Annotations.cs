// Stand-in for RhinoCommon's Rhino.Geometry.AnnotationBase, Leader, TextEntity and Hatch: geometry kinds with
// nothing of their own yet (the project only tells them apart when it replaces an object's geometry).
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class AnnotationBase : GeometryBase
  {
  }

  [Serializable]
  public partial class Leader : AnnotationBase
  {
  }

  [Serializable]
  public partial class TextEntity : AnnotationBase
  {
  }

  [Serializable]
  public partial class Hatch : GeometryBase
  {
  }
}
