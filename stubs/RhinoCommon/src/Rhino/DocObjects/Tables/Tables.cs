// Stand-in for RhinoCommon's Rhino.DocObjects.Tables layer, instance-definition, group and view tables, with
// the events Rhino raises when they change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  /// <summary>
  /// Keeps a document's layers, instance definitions, groups and views in plain lists, where an
  /// item's index is its position in the list and deleting an item only flags it, so indexes stay
  /// stable. Adding, modifying or deleting a layer or definition raises the matching RhinoDoc
  /// event. Modifications pass a snapshot copy as OldState, while NewState reads the live entry
  /// from the table. Groups exist only as names plus deleted flags, with membership kept in each
  /// object's attributes.
  /// </summary>
  public enum LayerTableEventType { Added = 0, Deleted = 1, Undeleted = 2, Modified = 3, Sorted = 4, Current = 5 }
  public enum InstanceDefinitionTableEventType { Added = 0, Deleted = 1, Undeleted = 2, Modified = 3, Sorted = 4 }

  public partial class LayerTableEventArgs : EventArgs
  {
    internal LayerTableEventArgs(RhinoDoc doc, LayerTableEventType type, int index, Layer oldState)
    { Document = doc; EventType = type; LayerIndex = index; OldState = oldState; }
    public RhinoDoc Document { get; }
    public LayerTableEventType EventType { get; }
    public int LayerIndex { get; }
    public Layer NewState => Document.Layers[LayerIndex];
    public Layer OldState { get; }
  }
  public partial class InstanceDefinitionTableEventArgs : EventArgs
  {
    internal InstanceDefinitionTableEventArgs(RhinoDoc doc, InstanceDefinitionTableEventType type, int index, InstanceDefinition oldState)
    { Document = doc; EventType = type; InstanceDefinitionIndex = index; OldState = oldState; }
    public RhinoDoc Document { get; }
    public InstanceDefinitionTableEventType EventType { get; }
    public int InstanceDefinitionIndex { get; }
    public InstanceDefinition NewState => Document.InstanceDefinitions[InstanceDefinitionIndex];
    public InstanceDefinition OldState { get; }
  }

  public partial class LayerTable : IEnumerable<Layer>
  {
    readonly RhinoDoc m_doc; readonly List<Layer> m_layers = new List<Layer>();
    internal LayerTable(RhinoDoc doc)
    {
      m_doc = doc;
      var def = new Layer { Name = "Default", Index = 0, Table = this };
      m_layers.Add(def);
    }
    public RhinoDoc Document => m_doc;
    public int Count => m_layers.Count;
    public int ActiveCount => m_layers.Count(l => !l.IsDeleted);
    public Layer this[int index] => index >= 0 && index < m_layers.Count ? m_layers[index] : null;
    public int CurrentLayerIndex { get; private set; }
    public Layer CurrentLayer => m_layers[CurrentLayerIndex];
    public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
    {
      if (this[layerIndex] == null || this[layerIndex].IsDeleted) return false;
      CurrentLayerIndex = layerIndex;
      RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(m_doc, LayerTableEventType.Current, layerIndex, null));
      return true;
    }
    /// <summary>Adds a copy of the layer; -1 when its name is invalid or a sibling has the same name.</summary>
    public int Add(Layer layer)
    {
      if (layer == null || !Layer.IsValidName(layer.Name)) return -1;
      if (m_layers.Any(l => !l.IsDeleted && l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase))) return -1;
      var copy = layer.Duplicate();
      if (m_layers.Any(l => l.Id == copy.Id)) copy.Id = Guid.NewGuid();
      copy.Index = m_layers.Count; copy.Table = this;
      m_layers.Add(copy);
      RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(m_doc, LayerTableEventType.Added, copy.Index, null));
      return copy.Index;
    }
    public int Add(string layerName, Color layerColor) => Add(new Layer { Name = layerName, Color = layerColor });
    public int Add() => Add(new Layer { Name = GetUnusedLayerName() });
    public string GetUnusedLayerName() => GetUnusedLayerName(true);
    /// <summary>
    /// The ignoreDeleted argument has no effect in this stub. FindName skips deleted layers, so a
    /// deleted layer's name may be handed out again. In RhinoCommon the flag decides whether the
    /// names of deleted layers still count as taken.
    /// </summary>
    public string GetUnusedLayerName(bool ignoreDeleted)
    {
      for (int i = 1; ; i++) { var n = "Layer " + i.ToString("00"); if (FindName(n) == null) return n; }
    }
    public Layer FindId(Guid layerId) => m_layers.FirstOrDefault(l => l.Id == layerId);
    public Layer FindIndex(int index) => this[index];
    public Layer FindName(string layerName) => m_layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
    public Layer FindName(string layerName, int startIndex) => m_layers.Skip(Math.Max(0, startIndex)).FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
    public int Find(string layerName, bool ignoreDeletedLayers) => m_layers.FindIndex(l => (!ignoreDeletedLayers || !l.IsDeleted) && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
    public int Find(Guid layerId, bool ignoreDeletedLayers) => m_layers.FindIndex(l => (!ignoreDeletedLayers || !l.IsDeleted) && l.Id == layerId);
    public int FindByFullPath(string layerPath, int notFoundReturnValue)
    {
      int i = m_layers.FindIndex(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
      return i >= 0 ? i : notFoundReturnValue;
    }
    public bool Modify(Layer newSettings, int layerIndex, bool quiet)
    {
      var l = this[layerIndex]; if (l == null || newSettings == null) return false;
      var old = l.Duplicate();
      if (!ReferenceEquals(l, newSettings))
      {
        l.Name = newSettings.Name; l.Color = newSettings.Color; l.IsVisible = newSettings.IsVisible; l.IsLocked = newSettings.IsLocked;
        l.ParentLayerId = newSettings.ParentLayerId; l.PlotColor = newSettings.PlotColor; l.PlotWeight = newSettings.PlotWeight;
      }
      RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(m_doc, LayerTableEventType.Modified, layerIndex, old));
      return true;
    }
    /// <summary>Deleting fails for the current layer and for layers holding objects.</summary>
    public bool Delete(int layerIndex, bool quiet)
    {
      var l = this[layerIndex];
      if (l == null || l.IsDeleted || layerIndex == CurrentLayerIndex || m_doc.Objects.Any(o => o.Attributes.LayerIndex == layerIndex)) return false;
      l.IsDeleted = true;
      RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(m_doc, LayerTableEventType.Deleted, layerIndex, null));
      return true;
    }
    public bool Delete(Guid layerId, bool quiet) => Delete(Find(layerId, true), quiet);
    public IEnumerator<Layer> GetEnumerator() => m_layers.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
  {
    readonly RhinoDoc m_doc; readonly List<InstanceDefinition> m_defs = new List<InstanceDefinition>();
    internal InstanceDefinitionTable(RhinoDoc doc) { m_doc = doc; }
    public RhinoDoc Document => m_doc;
    public int Count => m_defs.Count;
    public int ActiveCount => m_defs.Count(d => !d.IsDeleted);
    public InstanceDefinition this[int index] => index >= 0 && index < m_defs.Count ? m_defs[index] : null;

    List<RhinoObject> MakeObjects(Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      var geo = geometry.ToList(); var atts = attributes?.ToList() ?? new List<ObjectAttributes>();
      var move = Transform.Translation(Point3d.Origin - basePoint);
      var objects = new List<RhinoObject>();
      for (int i = 0; i < geo.Count; i++)
      {
        if (geo[i] == null) continue;
        var g = geo[i].Duplicate(); g.Transform(move);
        var o = RhinoObject.CreateFor(g);
        o.Geometry = g; o.Attributes = i < atts.Count && atts[i] != null ? atts[i] : new ObjectAttributes();
        o.Id = Guid.NewGuid(); o.Document = m_doc; o.IsInstanceDefinitionGeometry = true; o.RuntimeSerialNumber = ObjectTable.NextSerial();
        if (g is InstanceReferenceGeometry irg) irg.Table = this;
        objects.Add(o);
      }
      return objects;
    }
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry) => Add(name, description, basePoint, geometry, null);
    public int Add(string name, string description, Point3d basePoint, GeometryBase geometry, ObjectAttributes attributes) => Add(name, description, basePoint, new[] { geometry }, new[] { attributes });
    /// <summary>A new definition of copies of the geometry moved so the base point is at the origin; -1 if the name is taken or invalid.</summary>
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      if (string.IsNullOrEmpty(name) || !Layer.IsValidName(name) || Find(name) != null || geometry == null) return -1;
      var objects = MakeObjects(basePoint, geometry, attributes);
      if (objects.Count == 0) return -1;
      var def = new InstanceDefinition(this) { Name = name, Description = description ?? "", Index = m_defs.Count, m_objects = objects };
      m_defs.Add(def);
      RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(m_doc, InstanceDefinitionTableEventType.Added, def.Index, null));
      return def.Index;
    }
    public InstanceDefinition Find(string instanceDefinitionName) => Find(instanceDefinitionName, true);
    public InstanceDefinition Find(string instanceDefinitionName, bool ignoreDeletedInstanceDefinitions)
      => m_defs.FirstOrDefault(d => (!ignoreDeletedInstanceDefinitions || !d.IsDeleted) && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));
    public InstanceDefinition FindId(Guid id) => m_defs.FirstOrDefault(d => d.Id == id);
    public InstanceDefinition FindId(Guid id, bool ignoreDeleted) => m_defs.FirstOrDefault(d => d.Id == id && (!ignoreDeleted || !d.IsDeleted));
    public InstanceDefinition[] GetList(bool ignoreDeleted) => m_defs.Where(d => !ignoreDeleted || !d.IsDeleted).ToArray();
    public string GetUnusedInstanceDefinitionName() => GetUnusedInstanceDefinitionName("Block");
    public string GetUnusedInstanceDefinitionName(string root) { for (int i = 1; ; i++) { var n = root + " " + i.ToString("00"); if (Find(n) == null) return n; } }
    public bool ModifyGeometry(int idefIndex, GeometryBase newGeometry, ObjectAttributes newAttributes) => ModifyGeometry(idefIndex, new[] { newGeometry }, new[] { newAttributes });
    /// <summary>Replaces the definition's objects by copies of the geometry (kept where given, the base point stays the origin).</summary>
    public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry, IEnumerable<ObjectAttributes> newAttributes)
    {
      var def = this[idefIndex];
      if (def == null || def.IsDeleted || newGeometry == null) return false;
      var objects = MakeObjects(Point3d.Origin, newGeometry, newAttributes);
      if (objects.Count == 0) return false;
      var old = new InstanceDefinition(this) { Name = def.Name, Description = def.Description, Index = def.Index, Id = def.Id, m_objects = def.m_objects };
      def.m_objects = objects;
      RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(m_doc, InstanceDefinitionTableEventType.Modified, idefIndex, old));
      return true;
    }
    public bool Modify(int idefIndex, string newName, string newDescription, bool quiet)
    {
      var def = this[idefIndex];
      if (def == null || def.IsDeleted || !Layer.IsValidName(newName)) return false;
      var other = Find(newName); if (other != null && other != def) return false;
      var old = new InstanceDefinition(this) { Name = def.Name, Description = def.Description, Index = def.Index, Id = def.Id, m_objects = def.m_objects };
      def.Name = newName; def.Description = newDescription ?? "";
      RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(m_doc, InstanceDefinitionTableEventType.Modified, idefIndex, old));
      return true;
    }
    public bool Modify(InstanceDefinition idef, string newName, string newDescription, bool quiet) => Modify(idef.Index, newName, newDescription, quiet);
    /// <summary>Deleting fails while instances remain, unless deleteReferences removes them first.</summary>
    public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
    {
      var def = this[idefIndex];
      if (def == null || def.IsDeleted) return false;
      var refs = def.GetReferences(1);
      if (refs.Length > 0)
      {
        if (!deleteReferences || def.GetReferences(2).Length > 0) return false;
        foreach (var r in refs) m_doc.Objects.Delete(r, true, true);
      }
      def.IsDeleted = true;
      RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(m_doc, InstanceDefinitionTableEventType.Deleted, idefIndex, null));
      return true;
    }
    public bool Delete(InstanceDefinition item) => item != null && Delete(item.Index, true, true);
    public bool Undelete(int idefIndex)
    {
      var def = this[idefIndex]; if (def == null || !def.IsDeleted) return false;
      def.IsDeleted = false;
      RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(m_doc, InstanceDefinitionTableEventType.Undeleted, idefIndex, null));
      return true;
    }
    public IEnumerator<InstanceDefinition> GetEnumerator() => m_defs.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class GroupTable
  {
    readonly RhinoDoc m_doc; readonly List<string> m_names = new List<string>(); readonly List<bool> m_deleted = new List<bool>();
    internal GroupTable(RhinoDoc doc) { m_doc = doc; }
    public RhinoDoc Document => m_doc;
    public int Count => m_names.Count;
    public int Add() => Add(null, new Guid[0]);
    public int Add(string groupName) => Add(groupName, new Guid[0]);
    public int Add(IEnumerable<Guid> objectIds) => Add(null, objectIds);
    /// <summary>A new group holding the objects; -1 if the name is taken.</summary>
    public int Add(string groupName, IEnumerable<Guid> objectIds)
    {
      if (groupName != null && Find(groupName) >= 0) return -1;
      m_names.Add(groupName ?? "Group" + (m_names.Count + 1).ToString("00")); m_deleted.Add(false);
      int index = m_names.Count - 1;
      if (objectIds != null) AddToGroup(index, objectIds);
      return index;
    }
    public bool AddToGroup(int groupIndex, Guid objectId)
    {
      var o = m_doc.Objects.FindId(objectId);
      if (o == null || groupIndex < 0 || groupIndex >= Count) return false;
      var a = o.Attributes.Duplicate(); a.AddToGroup(groupIndex);
      return m_doc.Objects.ModifyAttributes(o, a, true);
    }
    public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds) => objectIds.ToList().Select(id => AddToGroup(groupIndex, id)).ToList().All(b => b);
    public int Find(string groupName) => m_names.FindIndex(n => string.Equals(n, groupName, StringComparison.OrdinalIgnoreCase));
    public string GroupName(int groupIndex) => groupIndex >= 0 && groupIndex < Count ? m_names[groupIndex] : null;
    public RhinoObject[] GroupMembers(int groupIndex) => m_doc.Objects.FindByGroup(groupIndex);
    public bool Delete(int groupIndex) { if (groupIndex < 0 || groupIndex >= Count) return false; m_deleted[groupIndex] = true; return true; }
    public bool IsDeleted(int groupIndex) => groupIndex >= 0 && groupIndex < Count && m_deleted[groupIndex];
  }

  /// <summary>The document's views: one headless "Perspective" view; redraws draw nothing.</summary>
  public partial class ViewTable : IEnumerable<RhinoView>
  {
    readonly RhinoDoc m_doc; readonly List<RhinoView> m_views = new List<RhinoView>();
    internal ViewTable(RhinoDoc doc) { m_doc = doc; m_views.Add(new RhinoView(doc, "Perspective")); ActiveView = m_views[0]; }
    public RhinoDoc Document => m_doc;
    public RhinoView ActiveView { get; set; }
    public int RedrawCount { get; private set; }
    /// <summary>
    /// RhinoCommon's Redraw repaints the document's views, while this stub only increments
    /// RedrawCount.
    /// </summary>
    public void Redraw() { RedrawCount++; }
    public RhinoView Find(string mainViewportName, bool compareCase) => m_views.FirstOrDefault(v => string.Equals(v.MainViewport.Name, mainViewportName, compareCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
    public RhinoView Find(Guid mainViewportId) => m_views.FirstOrDefault(v => v.MainViewport.Id == mainViewportId);
    public IEnumerator<RhinoView> GetEnumerator() => m_views.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
