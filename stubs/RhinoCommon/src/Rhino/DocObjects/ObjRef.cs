// Stand-in for RhinoCommon's Rhino.DocObjects.ObjRef: a reference to a document object (and optionally a part
// of it), as returned by object picking.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class ObjRef : IDisposable
  {
    readonly RhinoObject m_object; readonly RhinoDoc m_doc;
    public ObjRef(Guid id) : this(RhinoDoc.ActiveDoc, id) { }
    public ObjRef(RhinoDoc doc, Guid id) { m_doc = doc; ObjectId = id; m_object = doc?.Objects.FindId(id); }
    public ObjRef(RhinoObject rhinoObject) { m_object = rhinoObject; ObjectId = rhinoObject?.Id ?? Guid.Empty; m_doc = rhinoObject?.Document; }
    public Guid ObjectId { get; }
    public RhinoDoc Document => m_doc;
    public uint RuntimeSerialNumber => m_object?.RuntimeSerialNumber ?? 0;
    public RhinoObject Object() => m_object != null && m_doc != null ? (m_doc.Objects.FindId(ObjectId) ?? m_object) : m_object;
    public GeometryBase Geometry() => Object()?.Geometry;
    public Curve Curve() => Geometry() as Curve;
    public Brep Brep() { var g = Geometry(); return g as Brep ?? (g as Extrusion)?.ToBrep() ?? (g is Surface s ? s.ToBrep() : null); }
    public Surface Surface() { var g = Geometry(); return g as Surface ?? ((g as Brep)?.Faces.Count == 1 ? ((Brep)g).Faces[0] : null); }
    /// <summary>
    /// Here only a one-face brep yields a face; RhinoCommon returns the face the reference picked.
    /// </summary>
    public BrepFace Face() { var g = Geometry() as Brep; return g != null && g.Faces.Count == 1 ? g.Faces[0] : null; }
    /// <summary>
    /// Always null here; RhinoCommon returns the referenced brep edge.
    /// </summary>
    public BrepEdge Edge() => null;
    public Mesh Mesh() => Geometry() as Mesh;
    public Geometry.Point Point() => Geometry() as Geometry.Point;
    public PointCloud PointCloud() => Geometry() as PointCloud;
    public TextDot TextDot() => Geometry() as TextDot;
    public ClippingPlaneSurface ClippingPlaneSurface() => Geometry() as ClippingPlaneSurface;
    public Extrusion Extrusion() => Geometry() as Extrusion;
    public void Dispose() { }
  }
}
