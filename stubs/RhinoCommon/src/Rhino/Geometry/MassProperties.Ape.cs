// Stand-in for RhinoCommon's VolumeMassProperties.Compute over several objects: the volumes of the
// breps, extrusions and meshes among them added up, the centroid weighted by volume.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public partial class VolumeMassProperties
  {
    public static VolumeMassProperties Compute(IEnumerable<GeometryBase> geometry)
    {
      if (geometry == null) return null;
      double volume = 0; var weighted = new Vector3d(); bool any = false;
      foreach (var g in geometry)
      {
        VolumeMassProperties p = g is Brep b ? Compute(b) : g is Extrusion e ? Compute(e.ToBrep()) : g is Mesh m ? Compute(m) : null;
        if (p == null) continue;
        any = true; volume += p.Volume; weighted += p.Volume * (Vector3d)p.Centroid;
      }
      if (!any) return null;
      return new VolumeMassProperties(volume, volume != 0 ? (Point3d)(weighted / volume) : Point3d.Origin);
    }
  }
}
