// Stand-in for RhinoCommon's CustomDisplay.AddLine and DisplayPipeline.DrawPoint with a float radius: nothing is drawn.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class CustomDisplay
  {
    public void AddLine(Line line, Color color, int thickness) => m_items.Add(line);
  }

  public partial class DisplayPipeline
  {
    public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) { }
  }
}
