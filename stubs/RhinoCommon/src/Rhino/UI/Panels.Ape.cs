// Stand-in for more of RhinoCommon's Rhino.UI.Panels and EtoExtensions: a panel got by its class, a panel opened
// by id alone, and window positions kept under a key type.
using System;
using Eto.Forms;

namespace Rhino.UI
{
  public static partial class Panels
  {
    /// <summary>The document's instance of the registered panel class T (made on first use), or null.</summary>
    public static T GetPanel<T>(RhinoDoc rhinoDoc) where T : class => GetPanel(typeof(T).GUID, rhinoDoc) as T;
    public static void OpenPanel(Guid panelId) => OpenPanel(panelId, true);
  }

  public static partial class EtoExtensions
  {
    public static void SavePosition(this Window window, Type key) { s_positions[key.FullName] = window.Location; }
    public static bool RestorePosition(this Window window, Type key)
    {
      if (!s_positions.TryGetValue(key.FullName, out var location)) return false;
      window.Location = location;
      return true;
    }
  }
}
