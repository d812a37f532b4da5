// Stand-in for Rhino's SelID and SelNone commands: where Rhino selects objects in a viewport, here they are
// selected by id (one per run, as SelID asks) and all unselected, so a panel can follow the selection.
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoHost
{
  class SelIDCommand : Command
  {
    public override string EnglishName => "SelID";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gs = new GetString();
      gs.SetCommandPrompt("Object ID to select");
      if (gs.Get() != GetResult.String)
        return Result.Cancel;
      if (!Guid.TryParse(gs.StringResult().Trim(), out var id) || !doc.Objects.Select(id))
      {
        RhinoApp.WriteLine("No object with that ID.");
        return Result.Nothing;
      }
      doc.Views.Redraw();
      return Result.Success;
    }
  }

  class SelNoneCommand : Command
  {
    public override string EnglishName => "SelNone";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      doc.Objects.UnselectAll();
      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
