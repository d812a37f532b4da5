// Stand-in for RhinoCommon's Rhino.Geometry.Cone: a base plane, a height along its Z axis and a base radius.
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
    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Height) && Height != 0 && RhinoMath.IsValidDouble(Radius) && Radius > 0;
    public Point3d ApexPoint => Plane.Origin;
    public Point3d BasePoint => Plane.Origin + Height * Plane.ZAxis;
  }
}
