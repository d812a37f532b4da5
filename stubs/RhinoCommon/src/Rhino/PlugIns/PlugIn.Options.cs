// Stand-in for RhinoCommon's PlugIn.OptionsDialogPages: the pages a loaded plug-in adds to Rhino's Options dialog.
using System.Collections.Generic;

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    /// <summary>Called when Rhino's Options dialog opens: the plug-in adds its pages.</summary>
    protected virtual void OptionsDialogPages(List<UI.OptionsDialogPage> pages) { }
    /// <summary>The pages of the loaded plug-ins, as the Options dialog gathers them.</summary>
    public static List<UI.OptionsDialogPage> GetOptionsDialogPages()
    {
      var pages = new List<UI.OptionsDialogPage>();
      PlugIn[] all; lock (s_plugins) all = s_plugins.ToArray();
      foreach (var p in all) if (p.IsLoaded) p.OptionsDialogPages(pages);
      return pages;
    }
  }
}
