// Stand-in for Rhino's OptionsPage command (a script opens one page of the Options dialog by its name, as the
// plug-ins' buttons do with "_OptionsPage Name Enter"): the page a loaded plug-in added under that title is
// shown by OptionsDialogPage.Show.
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace RhinoHost
{
  class OptionsPageCommand : Command
  {
    public override string EnglishName => "OptionsPage";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gs = new GetString();
      gs.SetCommandPrompt("Options page to open");
      if (gs.Get() != GetResult.String)
        return Result.Cancel;
      var name = gs.StringResult().Trim();
      var page = PlugIn.GetOptionsDialogPages().FirstOrDefault(p => string.Equals(p.EnglishPageTitle, name, StringComparison.OrdinalIgnoreCase));
      if (page == null)
      {
        RhinoApp.WriteLine("Unknown options page: " + name);
        return Result.Nothing;
      }
      OptionsDialogPage.Show(page);
      return Result.Success;
    }
  }
}
