// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.ObjectTable: the document's objects with add, find,
// replace, transform, delete/undelete, select, lock/hide and attribute changes, raising RhinoDoc's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc m_doc;
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();
    readonly List<RhinoObject> m_deleted = new List<RhinoObject>();
    static uint s_serial;
    internal ObjectTable(RhinoDoc doc) { m_doc = doc; }
    public RhinoDoc Document => m_doc;
    public int Count => m_objects.Count;

    ObjectAttributes PrepareAttributes(ObjectAttributes attributes)
    {
      var a = attributes?.Duplicate() ?? new ObjectAttributes();
      if (attributes == null) a.LayerIndex = m_doc.Layers.CurrentLayerIndex;
      if (a.LayerIndex < 0 || a.LayerIndex >= m_doc.Layers.Count) a.LayerIndex = m_doc.Layers.CurrentLayerIndex;
      return a;
    }
    internal static uint NextSerial() => ++s_serial;
    /// <summary>As in Rhino, a surface (other than an extrusion or a clipping plane) is kept as a one-face brep.</summary>
    static GeometryBase Stored(GeometryBase geometry)
      => geometry is Surface s && !(geometry is Extrusion) && !(geometry is ClippingPlaneSurface) ? s.ToBrep() ?? geometry : geometry;

    /// <summary>Puts an object (new or replacing) into the table and raises AddRhinoObject.</summary>
    internal Guid Insert(RhinoObject obj, Guid id, bool raise = true)
    {
      obj.Document = m_doc; obj.IsDeleted = false;
      obj.Id = id == Guid.Empty || FindId(id) != null ? Guid.NewGuid() : id; // as in Rhino, an id in use is not taken twice
      obj.Attributes.ObjectId = obj.Id;
      obj.RuntimeSerialNumber = NextSerial();
      if (obj.Geometry != null) obj.Geometry.IsDocumentControlled = true;
      if (obj.Geometry is InstanceReferenceGeometry irg) irg.Table = m_doc.InstanceDefinitions;
      m_objects.Add(obj);
      obj.RaiseAdd(m_doc);
      if (raise) RhinoDoc.RaiseAddRhinoObject(new RhinoObjectEventArgs(obj));
      m_doc.Modified = true;
      return obj.Id;
    }
    public Guid Add(GeometryBase geometry) => Add(geometry, null);
    public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry == null || !geometry.IsValid) return Guid.Empty;
      geometry = Stored(geometry);
      var obj = RhinoObject.CreateFor(geometry);
      obj.Geometry = geometry.Duplicate();
      obj.Attributes = PrepareAttributes(attributes);
      return Insert(obj, attributes?.ObjectId ?? Guid.Empty);
    }
    public Guid AddPoint(Point3d point) => Add(new Geometry.Point(point));
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Geometry.Point(point), attributes);
    public Guid AddPointCloud(PointCloud cloud) => Add(cloud);
    public Guid AddPointCloud(PointCloud cloud, ObjectAttributes attributes) => Add(cloud, attributes);
    public Guid AddPointCloud(IEnumerable<Point3d> points) => Add(new PointCloud(points));
    public Guid AddLine(Point3d from, Point3d to) => AddLine(new Line(from, to));
    public Guid AddLine(Line line) => AddLine(line, null);
    public Guid AddLine(Line line, ObjectAttributes attributes) => line.IsValid ? Add(new LineCurve(line), attributes) : Guid.Empty;
    public Guid AddPolyline(IEnumerable<Point3d> points) => AddPolyline(points, null);
    public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);
    public Guid AddCircle(Circle circle) => AddCircle(circle, null);
    public Guid AddCircle(Circle circle, ObjectAttributes attributes) => Add(new ArcCurve(circle), attributes);
    public Guid AddArc(Arc arc) => AddArc(arc, null);
    public Guid AddArc(Arc arc, ObjectAttributes attributes) => Add(new ArcCurve(arc), attributes);
    public Guid AddRectangle(Rectangle3d rectangle) => AddRectangle(rectangle, null);
    public Guid AddRectangle(Rectangle3d rectangle, ObjectAttributes attributes) => Add(new PolylineCurve(rectangle.ToPolyline()), attributes);
    public Guid AddBox(Box box) => AddBox(box, null);
    public Guid AddBox(Box box, ObjectAttributes attributes) => Add(Brep.CreateFromBox(box), attributes);
    public Guid AddCurve(Curve curve) => Add(curve);
    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
    public Guid AddSurface(Surface surface) => Add(surface);
    public Guid AddSurface(Surface surface, ObjectAttributes attributes) => Add(surface, attributes);
    public Guid AddExtrusion(Extrusion extrusion) => Add(extrusion);
    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
    public Guid AddBrep(Brep brep) => Add(brep);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
    public Guid AddMesh(Mesh mesh) => Add(mesh);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
    public Guid AddTextDot(TextDot dot) => Add(dot);
    public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);
    public Guid AddTextDot(string text, Point3d location) => Add(new TextDot(text, location));
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
    {
      var def = instanceDefinitionIndex >= 0 && instanceDefinitionIndex < m_doc.InstanceDefinitions.Count ? m_doc.InstanceDefinitions[instanceDefinitionIndex] : null;
      if (def == null || def.IsDeleted || !instanceXform.IsValid) return Guid.Empty;
      return Add(new InstanceReferenceGeometry(def.Id, instanceXform), attributes);
    }
    public Guid AddClippingPlane(Plane plane, double uMagnitude, double vMagnitude, Guid clippedViewportId) => AddClippingPlane(plane, uMagnitude, vMagnitude, new[] { clippedViewportId }, null);
    public Guid AddClippingPlane(Plane plane, double uMagnitude, double vMagnitude, IEnumerable<Guid> clippedViewportIds) => AddClippingPlane(plane, uMagnitude, vMagnitude, clippedViewportIds, null);
    public Guid AddClippingPlane(Plane plane, double uMagnitude, double vMagnitude, IEnumerable<Guid> clippedViewportIds, ObjectAttributes attributes)
    {
      var s = new ClippingPlaneSurface(plane, new Interval(0, uMagnitude), new Interval(0, vMagnitude));
      foreach (var id in clippedViewportIds) s.AddClipViewportId(id);
      return Add(s, attributes);
    }
    /// <summary>Adds a custom object (its class's hooks stay in force) holding a copy of the curve.</summary>
    public void AddRhinoObject(Custom.CustomCurveObject curveObject, Curve curve) { curveObject.Geometry = curve.DuplicateCurve(); AddRhinoObject(curveObject); }
    public void AddRhinoObject(Custom.CustomBrepObject brepObject) => AddRhinoObject((RhinoObject)brepObject);
    public void AddRhinoObject(Custom.CustomMeshObject meshObject) => AddRhinoObject((RhinoObject)meshObject);
    public bool AddRhinoObject(RhinoObject rhinoObject)
    {
      if (rhinoObject == null || rhinoObject.Geometry == null) return false;
      if (rhinoObject.Attributes.LayerIndex < 0 || rhinoObject.Attributes.LayerIndex >= m_doc.Layers.Count) rhinoObject.Attributes.LayerIndex = m_doc.Layers.CurrentLayerIndex;
      Insert(rhinoObject, Guid.Empty);
      return true;
    }

    public RhinoObject Find(Guid objectId) => FindId(objectId);
    public RhinoObject FindId(Guid id) => m_objects.FirstOrDefault(o => o.Id == id);
    public RhinoObject Find(uint runtimeSerialNumber) => m_objects.FirstOrDefault(o => o.RuntimeSerialNumber == runtimeSerialNumber);
    public RhinoObject MostRecentObject() => m_objects.OrderByDescending(o => o.RuntimeSerialNumber).FirstOrDefault();
    /// <summary>Objects added after the one with the given serial number (null when there are none).</summary>
    public RhinoObject[] AllObjectsSince(uint runtimeSerialNumber)
    {
      var r = m_objects.Where(o => o.RuntimeSerialNumber > runtimeSerialNumber).OrderBy(o => o.RuntimeSerialNumber).ToArray();
      return r.Length > 0 ? r : null;
    }
    public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : m_objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
    public RhinoObject[] FindByLayer(string layerName) => FindByLayer(m_doc.Layers.FindName(layerName));
    public RhinoObject[] FindByUserString(string key, string value, bool caseSensitive)
      => m_objects.Where(o => { var v = o.Attributes.GetUserString(key); return v != null && string.Equals(v, value, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase); }).ToArray();
    public RhinoObject[] FindByGroup(int groupIndex) => m_objects.Where(o => o.Attributes.GetGroupList()?.Contains(groupIndex) == true).ToArray();
    public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => m_objects.Where(o => (o.ObjectType & typeFilter) != 0).ToList();
    public IEnumerable<RhinoObject> GetObjectList(Type typeFilter) => m_objects.Where(typeFilter.IsInstanceOfType).ToList();
    public ClippingPlaneObject[] FindClippingPlanesForViewport(RhinoViewport viewport)
      => m_objects.OfType<ClippingPlaneObject>().Where(c => c.ClippingPlaneGeometry.ViewportIds().Contains(viewport.Id)).ToArray();
    public BoundingBox BoundingBox => new BoundingBox(m_objects.Where(o => o.Geometry != null).SelectMany(o => o.Geometry.BoundingPoints()));

    // ----- replace / transform -----
    bool ReplaceObject(RhinoObject old, RhinoObject replacement)
    {
      int i = m_objects.IndexOf(old);
      if (i < 0) return false;
      replacement.m_selected = old.m_selected;
      RhinoDoc.RaiseReplaceRhinoObject(new RhinoReplaceObjectEventArgs(old, replacement));
      m_objects.RemoveAt(i); old.IsDeleted = true; m_deleted.Add(old);
      RhinoDoc.RaiseDeleteRhinoObject(new RhinoObjectEventArgs(old));
      Insert(replacement, old.Id);
      return true;
    }
    /// <summary>Replaces the object by a plain object of the geometry's kind, keeping its id and attributes.</summary>
    public bool Replace(Guid objectId, GeometryBase geometry)
    {
      var old = FindId(objectId);
      if (old == null || geometry == null) return false;
      geometry = Stored(geometry);
      var obj = RhinoObject.CreateFor(geometry);
      obj.Geometry = geometry.Duplicate();
      obj.Attributes = old.Attributes;
      return ReplaceObject(old, obj);
    }
    public bool Replace(ObjRef objref, GeometryBase geometry) => Replace(objref.ObjectId, geometry);
    public bool Replace(Guid objectId, Curve curve) => Replace(objectId, (GeometryBase)curve);
    public bool Replace(Guid objectId, Brep brep) => Replace(objectId, (GeometryBase)brep);
    public bool Replace(Guid objectId, Mesh mesh) => Replace(objectId, (GeometryBase)mesh);
    public bool Replace(Guid objectId, Extrusion extrusion) => Replace(objectId, (GeometryBase)extrusion);
    public bool Replace(Guid objectId, Surface surface) => Replace(objectId, (GeometryBase)surface);
    public bool Replace(Guid objectId, Point3d point) => Replace(objectId, new Geometry.Point(point));
    public bool Replace(Guid objectId, Line line) => Replace(objectId, new LineCurve(line));
    public bool Replace(Guid objectId, RhinoObject newObject)
    {
      var old = FindId(objectId);
      return old != null && newObject != null && ReplaceObject(old, newObject);
    }
    /// <summary>
    /// Moves an object: a duplicate of it (OnDuplicate) gets the transformed geometry and OnTransform, then
    /// replaces the original (deleteOriginal) or is added beside it. Returns the resulting object's id.
    /// </summary>
    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
    {
      var old = FindId(objectId);
      if (old == null || !xform.IsValid) return Guid.Empty;
      var obj = old.DuplicateObject();
      if (!obj.Geometry.Transform(xform)) return Guid.Empty;
      obj.RaiseTransform(xform);
      if (deleteOriginal) return ReplaceObject(old, obj) ? obj.Id : Guid.Empty;
      obj.Attributes.ObjectId = Guid.Empty;
      return Insert(obj, Guid.Empty);
    }
    public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal) => Transform(obj.Id, xform, deleteOriginal);
    public Guid Transform(ObjRef objref, Transform xform, bool deleteOriginal) => Transform(objref.ObjectId, xform, deleteOriginal);
    public Guid Duplicate(Guid objectId)
    {
      var old = FindId(objectId);
      if (old == null) return Guid.Empty;
      var obj = old.DuplicateObject(); obj.Attributes.ObjectId = Guid.Empty;
      return Insert(obj, Guid.Empty);
    }
    public Guid Duplicate(RhinoObject obj) => Duplicate(obj.Id);

    // ----- delete -----
    public bool Delete(Guid objectId, bool quiet) => Delete(FindId(objectId), quiet, false);
    public bool Delete(ObjRef objref, bool quiet) => Delete(objref.ObjectId, quiet);
    public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false);
    /// <summary>Locked objects stay unless ignoreModes.</summary>
    public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
    {
      if (obj == null || !m_objects.Contains(obj)) return false;
      // In Rhino, with ignoreModes false, hidden objects and objects on hidden or locked layers
      // are not deleted either; this stub checks only IsLocked, so hidden objects and objects on
      // hidden layers are deleted.
      if (!ignoreModes && obj.IsLocked) return false;
      SetSelected(obj, false); // as in Rhino, a selected object is unselected (with its event) before it goes
      m_objects.Remove(obj); obj.IsDeleted = true; m_deleted.Add(obj);
      obj.RaiseDelete(m_doc);
      RhinoDoc.RaiseDeleteRhinoObject(new RhinoObjectEventArgs(obj));
      m_doc.Modified = true;
      return true;
    }
    public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.ToList().Count(id => Delete(id, quiet));
    public bool Undelete(RhinoObject rhinoObject)
    {
      if (rhinoObject == null || !m_deleted.Remove(rhinoObject)) return false;
      rhinoObject.IsDeleted = false; m_objects.Add(rhinoObject);
      RhinoDoc.RaiseUndeleteRhinoObject(new RhinoObjectEventArgs(rhinoObject));
      return true;
    }
    public bool Purge(RhinoObject rhinoObject) => rhinoObject != null && (m_deleted.Remove(rhinoObject) || Delete(rhinoObject, true, true) && m_deleted.Remove(rhinoObject));

    // ----- selection -----
    internal bool SetSelected(RhinoObject obj, bool on, bool ignoreLayerLocking = false, bool ignoreLayerVisibility = false)
    {
      if (!m_objects.Contains(obj)) return false;
      if (on && !obj.IsSelectable(false, false, ignoreLayerLocking, ignoreLayerVisibility)) return false;
      if (obj.m_selected == on) return true;
      obj.m_selected = on;
      obj.RaiseSelectionChanged();
      if (on) RhinoDoc.RaiseSelectObjects(new RhinoObjectSelectionEventArgs(true, m_doc, new[] { obj }));
      else RhinoDoc.RaiseDeselectObjects(new RhinoObjectSelectionEventArgs(false, m_doc, new[] { obj }));
      return true;
    }
    public bool Select(Guid objectId) => Select(objectId, true);
    public bool Select(Guid objectId, bool select) { var o = FindId(objectId); return o != null && SetSelected(o, select); }
    public bool Select(Guid objectId, bool select, bool syncHighlight) => Select(objectId, select);
    public bool Select(ObjRef objref) => Select(objref.ObjectId, true);
    public bool Select(ObjRef objref, bool select) => Select(objref.ObjectId, select);
    public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);
    public int Select(IEnumerable<Guid> objectIds, bool select) => objectIds.ToList().Count(id => Select(id, select));
    public int Select(IEnumerable<ObjRef> objRefs) => Select(objRefs.Select(r => r.ObjectId), true);
    public int UnselectAll() => UnselectAll(false);
    /// <summary>
    /// ignorePersistentSelections is ignored and every selected object is unselected, while Rhino,
    /// given true, leaves persistently selected objects selected.
    /// </summary>
    public int UnselectAll(bool ignorePersistentSelections)
    {
      var sel = m_objects.Where(o => o.m_selected).ToList();
      foreach (var o in sel) { o.m_selected = false; o.RaiseSelectionChanged(); }
      if (sel.Count > 0) RhinoDoc.RaiseDeselectAllObjects(new RhinoDeselectAllObjectsEventArgs(m_doc, sel.Count));
      return sel.Count;
    }
    public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
      => m_objects.Where(o => o.m_selected).Concat(includeGrips ? SelectedGrips() : Enumerable.Empty<RhinoObject>()).ToList();
    public IEnumerable<RhinoObject> GetSelectedObjects(ObjectType filter) => m_objects.Where(o => o.m_selected && (o.ObjectType & filter) != 0).ToList();

    // ----- modes and attributes -----
    bool SetMode(Guid id, ObjectMode mode, Func<RhinoObject, bool> applies)
    {
      var o = FindId(id);
      if (o == null || !applies(o)) return false;
      var a = o.Attributes.Duplicate(); a.Mode = mode;
      if (mode != ObjectMode.Normal) SetSelected(o, false);
      return ModifyAttributes(o, a, true);
    }
    public bool Lock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Locked, o => o.Attributes.Mode == ObjectMode.Normal);
    public bool Lock(RhinoObject obj, bool ignoreLayerMode) => obj != null && Lock(obj.Id, ignoreLayerMode);
    public bool Unlock(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, o => o.Attributes.Mode == ObjectMode.Locked);
    public bool Unlock(RhinoObject obj, bool ignoreLayerMode) => obj != null && Unlock(obj.Id, ignoreLayerMode);
    public bool Hide(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Hidden, o => o.Attributes.Mode == ObjectMode.Normal);
    public bool Hide(RhinoObject obj, bool ignoreLayerMode) => obj != null && Hide(obj.Id, ignoreLayerMode);
    public bool Show(Guid objectId, bool ignoreLayerMode) => SetMode(objectId, ObjectMode.Normal, o => o.Attributes.Mode == ObjectMode.Hidden);
    public bool Show(RhinoObject obj, bool ignoreLayerMode) => obj != null && Show(obj.Id, ignoreLayerMode);
    public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(FindId(objectId), newAttributes, quiet);
    public bool ModifyAttributes(ObjRef objref, ObjectAttributes newAttributes, bool quiet) => ModifyAttributes(objref.ObjectId, newAttributes, quiet);
    public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
    {
      if (obj == null || newAttributes == null || !m_objects.Contains(obj)) return false;
      var old = obj.Attributes;
      var a = newAttributes.Duplicate(); a.ObjectId = obj.Id;
      obj.Attributes = a;
      RhinoDoc.RaiseModifyObjectAttributes(new RhinoModifyObjectAttributesEventArgs(obj, old, a));
      return true;
    }

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
