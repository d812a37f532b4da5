// Stand-in for RhinoCommon document members the Acapulco plug-in calls: group objects (Rhino.DocObjects.Group)
// found by name, child layers, forcing a layer visible, undo records (numbered; nothing is undone here), block
// definitions with a hyperlink, and a few object-table, settings and getter overloads.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  /// <summary>A group of the document's group table, by index.</summary>
  public partial class Group
  {
    internal Group(GroupTable table, int index) { Table = table; Index = index; }
    internal GroupTable Table { get; }
    public int Index { get; }
    public string Name => Table.GroupName(Index);
    public bool IsDeleted => Table.IsDeleted(Index);
  }

  public partial class Layer
  {
    /// <summary>The layers whose parent is this layer (null when it has none, as Rhino returns).</summary>
    public Layer[] GetChildren()
    {
      var children = Table?.Where(l => !l.IsDeleted && l.ParentLayerId == Id && l.Index != Index).ToArray();
      return children == null || children.Length == 0 ? null : children;
    }
  }

  public partial class RhinoObject
  {
    public bool HasUserData => Attributes.HasUserData || (Geometry?.HasUserData ?? false);
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class GroupTable
  {
    public Group FindName(string groupName) { int i = Find(groupName); return i < 0 || IsDeleted(i) ? null : new Group(this, i); }
    public Group FindIndex(int groupIndex) => groupIndex >= 0 && groupIndex < Count ? new Group(this, groupIndex) : null;
    public bool Delete(Group group) => group != null && Delete(group.Index);
  }

  public partial class LayerTable
  {
    /// <summary>Makes the layer and all its parents visible.</summary>
    public bool ForceLayerVisible(Guid layerId)
    {
      var layer = this[Find(layerId, true)];
      if (layer == null) return false;
      for (var l = layer; l != null; l = l.ParentLayerId == Guid.Empty ? null : this[Find(l.ParentLayerId, true)])
      {
        if (l.IsVisible) continue;
        var changed = l.Duplicate(); changed.IsVisible = true;
        Modify(changed, l.Index, true);
      }
      return true;
    }
  }

  public partial class InstanceDefinitionTable
  {
    /// <summary>A new block definition with a hyperlink (URL and its description).</summary>
    public int Add(string name, string description, string url, string urlTag, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      int index = Add(name, description, basePoint, geometry, attributes);
      if (index >= 0) { this[index].Url = url ?? ""; this[index].UrlDescription = urlTag ?? ""; }
      return index;
    }
  }

  public partial class ObjectTable
  {
    public bool Delete(RhinoObject obj) => Delete(obj, true);
  }
}

namespace Rhino.DocObjects
{
  public partial class InstanceDefinition
  {
    public string UrlDescription { get; internal set; } = "";
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    uint m_undoRecord;
    /// <summary>Starts an undo record and returns its serial number (nothing is recorded or undone here).</summary>
    public uint BeginUndoRecord(string description) => ++m_undoRecord;
    public bool EndUndoRecord(uint undoRecordSerialNumber) => undoRecordSerialNumber != 0 && undoRecordSerialNumber <= m_undoRecord;
  }

  public partial class PersistentSettings
  {
    /// <summary>An enum value stored under the enum type's name, as Rhino keys it.</summary>
    public T GetEnumValue<T>(T defaultValue) where T : struct, IConvertible => GetEnumValue(typeof(T).Name, defaultValue);
    public void SetEnumValue<T>(T value) where T : struct, IConvertible => SetEnumValue(typeof(T).Name, value);
  }
}

namespace Rhino.Collections
{
  public partial class ArchivableDictionary
  {
    public bool Set(string key, IEnumerable<byte> val) => SetValue(key, val?.ToArray());
    public bool TryGetBytes(string key, out byte[] value) => TryGet(key, out value);
  }
}

namespace Rhino.Input.Custom
{
  public partial class GetObject
  {
    /// <summary>Puts an object in the pick list: here it is selected, so a get that takes preselected objects picks it.</summary>
    public void AppendToPickList(ObjRef objref) { objref?.Object()?.Select(true); }
  }
}
