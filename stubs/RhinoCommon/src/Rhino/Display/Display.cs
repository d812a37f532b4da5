// Stand-in for RhinoCommon's Rhino.Display: headless views and viewports, and a display pipeline whose drawing
// calls draw nothing (there is no screen here).
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class RhinoViewport
  {
    internal RhinoViewport(string name) { Name = name; }
    public Guid Id { get; } = Guid.NewGuid();
    public string Name { get; set; }
    /// <summary>
    /// Always the world XY plane here, whereas RhinoCommon returns the viewport's own construction
    /// plane, which differs between views such as Top and Front.
    /// </summary>
    public Plane ConstructionPlane() => Plane.WorldXY;
  }

  public partial class RhinoView
  {
    internal RhinoView(RhinoDoc doc, string name) { Document = doc; MainViewport = new RhinoViewport(name); }
    public RhinoDoc Document { get; }
    public RhinoViewport MainViewport { get; }
    /// <summary>
    /// Always the main viewport here; in RhinoCommon a layout view can make a detail viewport the
    /// active one.
    /// </summary>
    public RhinoViewport ActiveViewport => MainViewport;
    public Guid ActiveViewportID => MainViewport.Id;
    /// <summary>
    /// Does nothing here, whereas RhinoCommon redraws the view.
    /// </summary>
    public void Redraw() { }
  }

  /// <summary>Drawing calls are accepted and draw nothing.</summary>
  public partial class DisplayPipeline
  {
    internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }
    public RhinoViewport Viewport { get; }
    public void DrawLine(Line line, Color color) { }
    public void DrawLine(Line line, Color color, int thickness) { }
    public void DrawLine(Point3d from, Point3d to, Color color) { }
    public void DrawLine(Point3d from, Point3d to, Color color, int thickness) { }
    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) { }
    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) { }
    public void DrawCurve(Curve curve, Color color) { }
    public void DrawCurve(Curve curve, Color color, int thickness) { }
    public void DrawCircle(Circle circle, Color color) { }
    public void DrawBox(Box box, Color color) { }
    public void DrawBox(BoundingBox box, Color color) { }
    public void DrawBox(Box box, Color color, int thickness) { }
    public void DrawBrepWires(Brep brep, Color color) { }
    public void DrawBrepWires(Brep brep, Color color, int wireDensity) { }
    public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
    public void DrawMeshWires(Mesh mesh, Color color) { }
    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
    public void DrawSurface(Surface surface, Color wireColor, int wireDensity) { }
    public void DrawPoint(Point3d point, Color color) { }
    public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
    public void DrawDot(Point3d worldPosition, string text) { }
    public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) { }
    public void DrawArrow(Line line, Color color) { }
    public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) { }
    public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface) { }
    public void DrawObject(DocObjects.RhinoObject rhinoObject) { }
    public void DrawObject(DocObjects.RhinoObject rhinoObject, Transform xform) { }
  }

  public enum PointStyle { Simple = 0, ControlPoint = 1, ActivePoint = 2, X = 3, RoundSimple = 4, Square = 5, Circle = 6 }

  public partial class DisplayMaterial
  {
    public DisplayMaterial() { }
    public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
    public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
    public Color Diffuse { get; set; } = Color.White;
    public double Transparency { get; set; }
  }

  public partial class DrawEventArgs : EventArgs
  {
    internal DrawEventArgs(RhinoDoc doc, RhinoViewport viewport) { RhinoDoc = doc; Viewport = viewport; Display = new DisplayPipeline(viewport); }
    public RhinoDoc RhinoDoc { get; }
    public RhinoViewport Viewport { get; }
    public DisplayPipeline Display { get; }
  }
}
