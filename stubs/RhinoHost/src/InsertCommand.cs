// Stand-in for Rhino's -Insert command, which the plug-ins' scripts run ("_-Insert "Name" Enter Pause Enter Enter"):
// a block definition by name, inserted as a block at a point with a scale factor and a rotation angle about Z.
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  class InsertCommand : Command
  {
    public override string EnglishName => "Insert";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gs = new GetString();
      gs.SetCommandPrompt("Name of block to insert");
      if (gs.Get() != GetResult.String)
        return Result.Cancel;
      var definition = doc.InstanceDefinitions.Find(gs.StringResult());
      if (definition == null)
      {
        RhinoApp.WriteLine("Block definition \"" + gs.StringResult() + "\" not found.");
        return Result.Failure;
      }
      var insertAs = new GetString();
      insertAs.SetCommandPrompt("Insert as ( Block )");
      insertAs.SetDefaultString("Block");
      if (insertAs.Get() != GetResult.String)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("Insertion point", out var point) != GetResult.Point)
        return Result.Cancel;
      var scale = new GetNumber();
      scale.SetCommandPrompt("Scale factor");
      scale.SetDefaultNumber(1);
      if (scale.Get() != GetResult.Number)
        return Result.Cancel;
      var angle = new GetNumber();
      angle.SetCommandPrompt("Rotation angle");
      angle.SetDefaultNumber(0);
      if (angle.Get() != GetResult.Number)
        return Result.Cancel;
      var xform = Transform.Translation(point - Point3d.Origin) * Transform.Rotation(RhinoMath.ToRadians(angle.Number()), Vector3d.ZAxis, Point3d.Origin) * Transform.Scale(Point3d.Origin, scale.Number());
      return BuiltInCommands.Done(doc, doc.Objects.AddInstanceObject(definition.Index, xform));
    }
  }
}
