// Stand-in for RhinoCommon's Rhino.DocObjects.RhinoObject family: an object in a document holding geometry and
// attributes, with the virtual hooks (OnTransform, OnDuplicate, OnDraw, OnSelectionChanged...) that custom
// objects override and the document calls.
using System;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    ObjectAttributes m_attributes = new ObjectAttributes();
    internal bool m_selected;
    protected RhinoObject() { }
    public Guid Id { get; internal set; }
    public GeometryBase Geometry { get; internal set; }
    public ObjectAttributes Attributes { get => m_attributes; set => m_attributes = value?.Duplicate() ?? new ObjectAttributes(); }
    public RhinoDoc Document { get; internal set; }
    public uint RuntimeSerialNumber { get; internal set; }
    public virtual ObjectType ObjectType => Geometry?.ObjectType ?? ObjectType.None;
    public string Name { get => m_attributes.Name; set => m_attributes.Name = value; }
    public bool IsDeleted { get; internal set; }
    public bool IsInstanceDefinitionGeometry { get; internal set; }
    public bool IsHidden => m_attributes.Mode == ObjectMode.Hidden || !m_attributes.Visible || LayerOf()?.IsVisible == false;
    public bool IsLocked => m_attributes.Mode == ObjectMode.Locked || LayerOf()?.IsLocked == true;
    public bool IsNormal => m_attributes.Mode == ObjectMode.Normal;
    public bool IsValid => Geometry?.IsValid ?? false;
    public bool Visible => !IsHidden;
    Layer LayerOf() => Document != null && m_attributes.LayerIndex >= 0 && m_attributes.LayerIndex < Document.Layers.Count ? Document.Layers[m_attributes.LayerIndex] : null;

    public bool IsSelectable() => IsSelectable(false, false, false, false);
    /// <summary>
    /// ignoreSelectionState and ignoreGripsState are not read, so an object that is already
    /// selected still counts as selectable here; in Rhino, with ignoreSelectionState false, a
    /// selected object is not selectable.
    /// </summary>
    public bool IsSelectable(bool ignoreSelectionState, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility)
      => !IsDeleted && !IsInstanceDefinitionGeometry && m_attributes.Mode == ObjectMode.Normal && m_attributes.Visible
         && (ignoreLayerLocking || LayerOf()?.IsLocked != true) && (ignoreLayerVisibility || LayerOf()?.IsVisible != false);
    /// <summary>0 not selected, 2 selected.</summary>
    public int IsSelected(bool checkSubObjects) => m_selected ? 2 : 0;
    public int Select(bool on) => Select(on, true);
    public int Select(bool on, bool syncHighlight) => Select(on, syncHighlight, true, false, false, false);
    /// <summary>
    /// persistentSelect and ignoreGripsState are ignored, and a successful select gives 1 here,
    /// where Rhino gives 2 for a persistent selection; IsSelected, in turn, reports 2 for any
    /// selection.
    /// </summary>
    public int Select(bool on, bool syncHighlight, bool persistentSelect, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility)
    {
      if (Document == null) { m_selected = on; return on ? 1 : 0; }
      return Document.Objects.SetSelected(this, on, ignoreLayerLocking, ignoreLayerVisibility) ? (on ? 1 : 0) : 0;
    }
    /// <summary>
    /// No highlight state is kept: this returns true without changing anything, and IsHighlighted
    /// follows only the selection, whereas Rhino highlights and unhighlights an object apart from
    /// selecting it.
    /// </summary>
    public bool Highlight(bool enable) => true;
    /// <summary>0 not highlighted, 1 highlighted (selected objects are shown highlighted).</summary>
    public int IsHighlighted(bool checkSubObjects) => m_selected ? 1 : 0;
    public bool CommitChanges() => Document != null && Document.Objects.ModifyAttributes(this, m_attributes, true);
    public GeometryBase DuplicateGeometry() => Geometry?.Duplicate();
    public int[] GetGroupList() => m_attributes.GetGroupList();
    public int GroupCount => m_attributes.GroupCount;

    protected virtual void OnTransform(Transform transform) { }
    protected virtual void OnDuplicate(RhinoObject source) { }
    protected virtual void OnDraw(DrawEventArgs e) { }
    protected virtual void OnSelectionChanged() { }
    protected virtual void OnDeleteFromDocument(RhinoDoc doc) { }
    protected virtual void OnAddToDocument(RhinoDoc doc) { }
    protected virtual void OnSpaceMorph(object morph) { }
    internal void RaiseTransform(Transform xform) => OnTransform(xform);
    internal void RaiseDuplicate(RhinoObject source) => OnDuplicate(source);
    internal void RaiseDraw(DrawEventArgs e) => OnDraw(e);
    internal void RaiseSelectionChanged() => OnSelectionChanged();
    internal void RaiseDelete(RhinoDoc doc) => OnDeleteFromDocument(doc);
    internal void RaiseAdd(RhinoDoc doc) => OnAddToDocument(doc);

    /// <summary>A new object of the same class with copies of geometry and attributes, given OnDuplicate(this).</summary>
    internal RhinoObject DuplicateObject()
    {
      var copy = (RhinoObject)Activator.CreateInstance(GetType(), true);
      copy.Geometry = Geometry?.Duplicate();
      copy.m_attributes = m_attributes.Duplicate();
      copy.CopyStateFrom(this);
      copy.OnDuplicate(this);
      return copy;
    }
    internal virtual void CopyStateFrom(RhinoObject source) { }

    /// <summary>The object class that holds a geometry of this kind in a document.</summary>
    internal static RhinoObject CreateFor(GeometryBase geometry)
    {
      switch (geometry)
      {
        case InstanceReferenceGeometry _: return new InstanceObject();
        case ClippingPlaneSurface _: return new ClippingPlaneObject();
        case Curve _: return new CurveObject();
        case Extrusion _: return new ExtrusionObject();
        case Brep b: return new BrepObject();
        case Surface _: return new SurfaceObject();
        case Mesh _: return new MeshObject();
        case TextDot _: return new TextDotObject();
        case PointCloud _: return new PointCloudObject();
        case Geometry.Point _: return new PointObject();
        default: return new RhinoObject();
      }
    }
    public override string ToString() => $"{ObjectType} {Id}";
  }

  public partial class CurveObject : RhinoObject
  {
    public Curve CurveGeometry => Geometry as Curve;
  }
  public partial class BrepObject : RhinoObject
  {
    public Brep BrepGeometry => Geometry as Brep;
    /// <summary>A one-face brep is picked as a surface, as in Rhino.</summary>
    public override ObjectType ObjectType => BrepGeometry != null && BrepGeometry.Faces.Count == 1 ? ObjectType.Surface : ObjectType.Brep;
  }
  public partial class SurfaceObject : RhinoObject { }
  public partial class ExtrusionObject : RhinoObject { }
  public partial class MeshObject : RhinoObject { }
  public partial class PointObject : RhinoObject { }
  public partial class PointCloudObject : RhinoObject { }
  public partial class TextDotObject : RhinoObject { }
  public partial class ClippingPlaneObject : RhinoObject
  {
    public ClippingPlaneSurface ClippingPlaneGeometry => Geometry as ClippingPlaneSurface;
  }

  /// <summary>A block instance: a transform applied to an instance definition's objects.</summary>
  public partial class InstanceObject : RhinoObject
  {
    InstanceReferenceGeometry Reference => Geometry as InstanceReferenceGeometry;
    public Transform InstanceXform => Reference?.Xform ?? Transform.Identity;
    public Point3d InsertionPoint => InstanceXform * Point3d.Origin;
    public InstanceDefinition InstanceDefinition => Document?.InstanceDefinitions.FindId(Reference?.ParentIdefId ?? Guid.Empty);
    public bool UsesDefinition(int definitionIndex, out int nestingLevel)
    {
      nestingLevel = -1;
      var def = InstanceDefinition;
      if (def == null) return false;
      if (def.Index == definitionIndex) { nestingLevel = 0; return true; }
      foreach (var child in def.GetObjects().OfType<InstanceObject>())
        if (child.UsesDefinition(definitionIndex, out var n)) { nestingLevel = n + 1; return true; }
      return false;
    }
    /// <summary>The definition's objects, each with a copy of its geometry moved by the instance transform.</summary>
    public void Explode(bool explodeNestedInstances, out RhinoObject[] pieces, out ObjectAttributes[] pieceAttributes, out Transform[] pieceTransforms)
    {
      var def = InstanceDefinition;
      var objs = def?.GetObjects() ?? new RhinoObject[0];
      pieces = objs; pieceAttributes = objs.Select(o => o.Attributes.Duplicate()).ToArray();
      pieceTransforms = objs.Select(o => InstanceXform).ToArray();
    }
  }
}

namespace Rhino.Geometry
{
  /// <summary>The geometry of a block instance: the definition's id and the instance transform.</summary>
  [Serializable]
  public partial class InstanceReferenceGeometry : GeometryBase
  {
    public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform) { ParentIdefId = instanceDefinitionId; Xform = transform; }
    public Guid ParentIdefId { get; }
    public Transform Xform { get; private set; }
    internal DocObjects.Tables.InstanceDefinitionTable Table { get; set; }
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.InstanceReference;
    internal override bool ApplyTransform(Transform xform) { Xform = xform * Xform; return true; }
    internal override System.Collections.Generic.IEnumerable<Point3d> BoundingPoints()
    {
      var def = Table?.FindId(ParentIdefId);
      if (def == null) yield break;
      foreach (var o in def.GetObjects())
        foreach (var p in o.Geometry.BoundingPoints()) yield return Xform * p;
    }
  }

  /// <summary>A clipping plane: a plane surface and the viewports it clips.</summary>
  [Serializable]
  public partial class ClippingPlaneSurface : PlaneSurface
  {
    public ClippingPlaneSurface(Plane plane, Interval x, Interval y) : base(plane, x, y) { }
    System.Collections.Generic.List<Guid> m_viewportIds = new System.Collections.Generic.List<Guid>();
    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.ClipPlane;
    public Guid[] ViewportIds() => m_viewportIds.ToArray();
    public bool AddClipViewportId(Guid viewportId) { if (m_viewportIds.Contains(viewportId)) return false; m_viewportIds.Add(viewportId); return true; }
    public bool RemoveClipViewportId(Guid viewportId) => m_viewportIds.Remove(viewportId);
    internal override void OnDuplicated() { base.OnDuplicated(); m_viewportIds = new System.Collections.Generic.List<Guid>(m_viewportIds); }
  }
}

namespace Rhino.DocObjects.Custom
{
  public partial class CustomCurveObject : CurveObject
  {
    public CustomCurveObject() { }
    public CustomCurveObject(Curve curve) { Geometry = curve; }
  }
  public partial class CustomBrepObject : BrepObject
  {
    public CustomBrepObject() { }
    public CustomBrepObject(Brep brep) { Geometry = brep; }
  }
  public partial class CustomMeshObject : MeshObject
  {
    public CustomMeshObject() { }
    public CustomMeshObject(Mesh mesh) { Geometry = mesh; }
  }
}
