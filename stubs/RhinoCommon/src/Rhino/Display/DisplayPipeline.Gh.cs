// Stand-in for RhinoCommon's DisplayPipeline.DrawAnnotation: accepted, draws nothing.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    public void DrawAnnotation(AnnotationBase annotation, Color color) { }
  }
}
