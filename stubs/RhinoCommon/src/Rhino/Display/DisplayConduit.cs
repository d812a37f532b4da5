// Stand-in for RhinoCommon's display conduits, CustomDisplay and display modes. There is no screen here: a
// conduit is enabled and disabled, its drawing overrides are never called, and a CustomDisplay keeps what is
// added to it until it is cleared.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public partial class DisplayConduit
  {
    public bool Enabled { get; set; }
    protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
    protected virtual void CalculateBoundingBoxZoomExtents(CalculateBoundingBoxEventArgs e) { }
    protected virtual void PreDrawObjects(DrawEventArgs e) { }
    protected virtual void PostDrawObjects(DrawEventArgs e) { }
    protected virtual void DrawForeground(DrawEventArgs e) { }
    protected virtual void DrawOverlay(DrawEventArgs e) { }
  }

  public partial class CalculateBoundingBoxEventArgs : DrawEventArgs
  {
    internal CalculateBoundingBoxEventArgs(RhinoDoc doc, RhinoViewport viewport) : base(doc, viewport) { }
    public BoundingBox BoundingBox { get; private set; } = BoundingBox.Empty;
    public void IncludeBoundingBox(BoundingBox box) { var b = BoundingBox; b.Union(box); BoundingBox = b; }
  }

  /// <summary>A conduit that draws the curves, points and texts added to it.</summary>
  public partial class CustomDisplay : IDisposable
  {
    readonly List<object> m_items = new List<object>();
    public CustomDisplay(bool enable) { Enabled = enable; }
    public bool Enabled { get; set; }
    public bool IsDisposed { get; private set; }
    public int Count => m_items.Count;
    public void AddCurve(Curve curve, Color color, int thickness) { if (curve != null) m_items.Add(curve.DuplicateCurve()); }
    public void AddPoint(Point3d point, Color color, PointStyle style, int radius) => m_items.Add(point);
    public void AddText(string text, Plane plane, double height, Color color) => m_items.Add(text);
    public void Clear() => m_items.Clear();
    public void Dispose() { m_items.Clear(); Enabled = false; IsDisposed = true; }
  }

  public partial class DisplayPipeline
  {
    public void DrawDot(TextDot dot, Color fillColor, Color textColor, Color borderColor) { }
    public void PushDepthTesting(bool enable) { }
    public void PushDepthWriting(bool enable) { }
    public void PopDepthTesting() { }
    public void PopDepthWriting() { }
  }

  /// <summary>Rhino's standard display modes.</summary>
  public partial class DisplayModeDescription
  {
    DisplayModeDescription(Guid id, string name) { Id = id; EnglishName = name; }
    public Guid Id { get; }
    public string EnglishName { get; }
    public string LocalName => EnglishName;
    public static Guid WireframeId { get; } = new Guid("1a8e3d5f-6d34-4c8b-8a43-2b3b0e7c1a01");
    public static Guid ShadedId { get; } = new Guid("1a8e3d5f-6d34-4c8b-8a43-2b3b0e7c1a02");
    public static Guid RenderedId { get; } = new Guid("1a8e3d5f-6d34-4c8b-8a43-2b3b0e7c1a03");
    public static DisplayModeDescription[] GetDisplayModes() => new[]
    {
      new DisplayModeDescription(WireframeId, "Wireframe"), new DisplayModeDescription(ShadedId, "Shaded"), new DisplayModeDescription(RenderedId, "Rendered"),
    };
    public static DisplayModeDescription GetDisplayMode(Guid id) => Array.Find(GetDisplayModes(), m => m.Id == id);
  }
}

namespace Rhino.DocObjects
{
  public partial class ObjectAttributes
  {
    /// <summary>A display-mode override is accepted; nothing is drawn here, so it is not kept.</summary>
    public bool SetDisplayModeOverride(Display.DisplayModeDescription mode) => true;
    public void RemoveDisplayModeOverride() { }
  }
}
