// Stand-in for Rhino closing a plug-in's panels when it shuts the plug-in down (at exit): each panel instance is told
// it is closing and is disposed, so it no longer follows document and application events.
using System;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.UI
{
  public static partial class Panels
  {
    internal static void ClosePanels(PlugIn plugIn)
    {
      foreach (var reg in s_panels.Values.Where(r => r.PlugIn == plugIn))
      {
        foreach (var panel in reg.Instances.ToList())
        {
          (panel.Value as IPanel)?.PanelClosing(panel.Key, false);
          (panel.Value as IDisposable)?.Dispose();
        }
        reg.Instances.Clear();
      }
    }
  }
}
