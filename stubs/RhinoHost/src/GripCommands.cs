// Stand-in for Rhino's Move and PointsOn commands. PointsOn turns on the grips of the picked objects and prints
// each grip's id and location; Move translates the picked objects (ObjectTable.Transform, so custom objects get
// OnTransform) or grips (moved from their original location, then the owners take them through GripUpdate).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  class PointsOnCommand : Command
  {
    public override string EnglishName => "PointsOn";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select objects for control point display");
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();
      foreach (var objRef in go.Objects())
      {
        var obj = objRef.Object();
        obj.GripsOn = true;
        foreach (var grip in obj.GetGrips() ?? new GripObject[0])
          RhinoApp.WriteLine(string.Format(CultureInfo.InvariantCulture, "grip {0}  of {1}  at {2}", grip.Id, obj.Id, grip.CurrentLocation));
      }
      return Result.Success;
    }
  }

  class MoveCommand : Command
  {
    public override string EnglishName => "Move";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var go = new GetObject();
      go.SetCommandPrompt("Select objects to move");
      go.GetMultiple(1, 0);
      if (go.CommandResult() != Result.Success)
        return go.CommandResult();
      var picked = go.Objects().Select(r => r.Object()).ToList();
      if (BuiltInCommands.AskPoint("Point to move from", out var from) != GetResult.Point)
        return Result.Cancel;
      if (BuiltInCommands.AskPoint("Point to move to", out var to) != GetResult.Point)
        return Result.Cancel;
      var xform = Transform.Translation(to - from);
      var owners = new List<RhinoObject>();
      foreach (var obj in picked)
      {
        if (obj is GripObject grip)
        {
          grip.Move(xform);
          if (!owners.Contains(grip.OwnerObject)) owners.Add(grip.OwnerObject);
        }
        else
          doc.Objects.Transform(obj, xform, true);
      }
      foreach (var owner in owners)
        doc.Objects.GripUpdate(owner, true);
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
