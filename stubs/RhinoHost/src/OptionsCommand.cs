// Stand-in for Rhino's Options command, for the pages that loaded plug-ins add (PlugIn.OptionsDialogPages): the
// page is chosen by its title when there are several, and shown by OptionsDialogPage.Show (OK applies it).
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
  class OptionsCommand : Command
  {
    public override string EnglishName => "Options";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var pages = PlugIn.GetOptionsDialogPages();
      if (pages.Count == 0)
      {
        RhinoApp.WriteLine("No plug-in options pages.");
        return Result.Nothing;
      }
      var page = pages[0];
      if (pages.Count > 1)
      {
        var go = new GetOption();
        go.SetCommandPrompt("Options page");
        foreach (var p in pages)
          go.AddOption(new string(p.EnglishPageTitle.Where(char.IsLetterOrDigit).ToArray()));
        if (go.Get() != GetResult.Option)
          return go.CommandResult();
        page = pages[go.OptionIndex() - 1];
      }
      OptionsDialogPage.Show(page);
      return Result.Success;
    }
  }
}
