// Stand-in for RhinoCommon's Rhino.Geometry.Cone: a plane at its apex, a height along the plane's Z axis to the base and a base radius.
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Cone
  {
    public Cone(Plane plane, double height, double radius) { Plane = plane; Height = height; Radius = radius; }
    /// <summary>The apex is at the plane's origin; the base circle lies at Height along the Z axis.</summary>
    public Plane Plane { get; set; }
    public double Height { get; set; }
    public double Radius { get; set; }
    public Point3d ApexPoint => Plane.Origin;
    public Point3d BasePoint => Plane.Origin + Height * Plane.ZAxis;
  }
}
