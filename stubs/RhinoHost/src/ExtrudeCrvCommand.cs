// Stand-in for Rhino's ExtrudeCrv with extrusion objects in use: a closed planar curve is extruded straight along
// its plane's normal into a capped extrusion object (an open one into an uncapped one), by a typed distance.
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  class ExtrudeCrvCommand : Command
  {
    public override string EnglishName => "ExtrudeCrv";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select curve to extrude");
      go.GeometryFilter = ObjectType.Curve;
      if (go.Get() != GetResult.Object)
        return Result.Cancel;
      var curve = go.Object(0).Curve();
      var gn = new GetNumber();
      gn.SetCommandPrompt("Extrusion distance");
      if (gn.Get() != GetResult.Number)
        return Result.Cancel;
      var extrusion = Extrusion.Create(curve, gn.Number(), curve.IsClosed);
      if (extrusion == null)
      {
        RhinoApp.WriteLine("Unable to extrude the curve.");
        return Result.Failure;
      }
      return BuiltInCommands.Done(doc, doc.Objects.AddExtrusion(extrusion));
    }
  }
}
