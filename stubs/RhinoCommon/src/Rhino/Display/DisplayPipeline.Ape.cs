// Stand-in for more of RhinoCommon's Rhino.Display.DisplayPipeline: the pass flags and drawing calls that custom
// objects and conduits use. There is no screen here: no pass runs, so the flags are false and nothing is drawn.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayPipeline
  {
    /// <summary>True while the wireframe pass draws.</summary>
    public bool DrawingWires => false;
    /// <summary>True while grips are drawn.</summary>
    public bool DrawingGrips => false;
    public void DrawCircle(Circle circle, Color color, int thickness) { }
    public void DrawMeshWires(Mesh mesh, Color color, int thickness) { }
    public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) { }
    public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) { }
  }
}
