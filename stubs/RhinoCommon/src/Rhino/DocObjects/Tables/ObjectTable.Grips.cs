// Stand-in for the grip members of RhinoCommon's ObjectTable: selected grips, and GripUpdate, which gives an
// object the geometry its moved grips make (its grips' NewGeometry) and takes the moves as the grips' new originals.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    /// <summary>A grip (of an object whose grips are on) by its id; picked by typed id like an object.</summary>
    internal GripObject FindGrip(System.Guid id) => m_objects.Where(o => o.m_grips != null).SelectMany(o => o.m_grips.Grips).FirstOrDefault(g => g.Id == id);
    IEnumerable<RhinoObject> SelectedGrips() => m_objects.Where(o => o.m_grips != null).SelectMany(o => o.m_grips.Grips).Where(g => g.m_selected);

    /// <summary>
    /// The object updated from its altered grips: a copy of it (same class, OnDuplicate) with the new geometry
    /// replaces it (deleteOriginal) or is added beside it; null when no grip moved or nothing changes.
    /// </summary>
    public RhinoObject GripUpdate(RhinoObject obj, bool deleteOriginal)
    {
      var grips = obj?.m_grips;
      if (grips == null || !m_objects.Contains(obj) || !grips.Grips.Any(g => g.Moved)) return null;
      var geometry = grips.RaiseNewGeometry();
      if (geometry == null) return null;
      var copy = obj.DuplicateObject();
      copy.Geometry = geometry.Duplicate();
      grips.Reset();
      if (deleteOriginal)
      {
        if (!ReplaceObject(obj, copy)) return null;
        copy.m_grips = grips; grips.OwnerObject = copy; obj.m_grips = null;
      }
      else { copy.Attributes.ObjectId = System.Guid.Empty; Insert(copy, System.Guid.Empty); }
      return copy;
    }
  }
}
