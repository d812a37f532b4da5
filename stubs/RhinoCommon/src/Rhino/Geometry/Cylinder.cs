// Stand-in for RhinoCommon's Rhino.Geometry.Cylinder: a base circle and two heights along its normal.
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Cylinder
  {
    public Cylinder(Circle baseCircle, double height) { BasePlane = baseCircle.Plane; Radius = baseCircle.Radius; Height1 = 0; Height2 = height; }
    public Plane BasePlane { get; set; }
    public double Radius { get; set; }
    public double Height1 { get; set; }
    public double Height2 { get; set; }
    public bool IsValid => BasePlane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;
  }
}
