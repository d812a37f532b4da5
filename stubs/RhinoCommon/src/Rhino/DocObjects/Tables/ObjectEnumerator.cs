// Stand-in for RhinoCommon's ObjectEnumeratorSettings and ObjectTable.FindByFilter: the document's
// objects chosen by state (normal, locked, hidden, deleted), type and name. RhinoObject.Disposed:
// an object taken out of the document (deleted or replaced) counts as disposed.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class ObjectEnumeratorSettings
  {
    public bool NormalObjects { get; set; } = true;
    public bool LockedObjects { get; set; } = true;
    public bool HiddenObjects { get; set; }
    public bool ActiveObjects { get; set; } = true;
    public bool DeletedObjects { get; set; }
    public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
    public string NameFilter { get; set; }
    public int LayerIndexFilter { get; set; } = -1;
  }

  public partial class RhinoObject
  {
    public bool Disposed => IsDeleted;
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public RhinoObject[] FindByFilter(ObjectEnumeratorSettings filter) => GetObjectList(filter).ToArray();

    public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
    {
      var s = settings ?? new ObjectEnumeratorSettings();
      var source = s.DeletedObjects ? m_objects.Concat(m_deleted) : m_objects;
      return source.Where(o =>
        (o.IsHidden ? s.HiddenObjects : o.IsLocked ? s.LockedObjects : s.NormalObjects)
        && (o.ObjectType & s.ObjectTypeFilter) != 0
        && (s.NameFilter == null || o.Name == s.NameFilter)
        && (s.LayerIndexFilter < 0 || o.Attributes.LayerIndex == s.LayerIndexFilter)
        && (!s.SelectedObjectsFilter || o.m_selected)).ToList();
    }
  }
}
