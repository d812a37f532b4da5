// Stand-in for RhinoCommon's Cylinder.ToBrep and Cone.ToBrep: the side surface turned about the axis (as
// Brep.CreateFromRevSurface makes it); the caps are not made.
namespace Rhino.Geometry
{
  public partial struct Cylinder
  {
    public Brep ToBrep(bool capBottom, bool capTop)
    {
      if (!IsValid) return null;
      var p = BasePlane;
      var side = new Line(p.PointAt(Radius, 0, Height1), p.PointAt(Radius, 0, Height2));
      return Brep.CreateFromRevSurface(RevSurface.Create(new LineCurve(side), new Line(p.Origin, p.Origin + p.ZAxis)), capBottom, capTop);
    }
  }

  public partial struct Cone
  {
    public Brep ToBrep(bool capBottom)
    {
      if (!Plane.IsValid || Height == 0 || !(Radius > 0)) return null;
      var p = Plane;
      var side = new Line(p.Origin, p.PointAt(Radius, 0, Height));
      return Brep.CreateFromRevSurface(RevSurface.Create(new LineCurve(side), new Line(p.Origin, p.Origin + p.ZAxis)), capBottom, false);
    }
  }
}
