// Stand-in for RhinoCommon's PlugIn.GetPluginSettings: the settings of a plug-in by its id, from the same file
// the plug-in's own Settings use.
using System;

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    /// <summary>The settings of the plug-in with this id (loaded or not); null when no such plug-in exists.</summary>
    public static PersistentSettings GetPluginSettings(Guid plugInId, bool load) => Find(plugInId)?.Settings;
  }
}
