// Stand-in for RhinoCommon's CustomDisplay.AddLine: the line is kept, nothing is drawn.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class CustomDisplay
  {
    public void AddLine(Line line, Color color, int thickness) => m_items.Add(line);
  }
}
