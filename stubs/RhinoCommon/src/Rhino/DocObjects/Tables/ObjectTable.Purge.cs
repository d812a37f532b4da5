// Stand-in for more of RhinoCommon's ObjectTable and InstanceDefinitionTable: delete through an object reference
// with modes ignored, purge by runtime serial number, replace by a polyline, purge an unused block definition.
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public bool Delete(ObjRef objref, bool quiet, bool ignoreModes) => objref != null && Delete(FindId(objref.ObjectId), quiet, ignoreModes);
    /// <summary>Removes the object with this serial number for good (deleted or not); false when there is none.</summary>
    public bool Purge(uint runtimeSerialNumber)
      => Purge(m_objects.Concat(m_deleted).FirstOrDefault(o => o.RuntimeSerialNumber == runtimeSerialNumber));
    public bool Replace(System.Guid objectId, Polyline polyline) => polyline != null && Replace(objectId, new PolylineCurve(polyline));
  }

  public partial class InstanceDefinitionTable
  {
    /// <summary>Removes a definition and its geometry for good; false while instances of it remain.</summary>
    public bool Purge(int idefIndex)
    {
      var def = this[idefIndex];
      if (def == null || def.GetReferences(1).Length > 0) return false;
      def.IsDeleted = true;
      def.m_objects = new List<RhinoObject>();
      return true;
    }
  }
}
