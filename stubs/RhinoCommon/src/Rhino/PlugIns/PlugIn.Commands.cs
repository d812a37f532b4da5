// Stand-in for RhinoCommon's PlugIn.RegisterCommand: a command made outside the plug-in's assembly (an extension's)
// is registered under the plug-in, whose settings then hold the command's settings.
using Rhino.Commands;

namespace Rhino.PlugIns
{
  public abstract partial class PlugIn
  {
    public bool RegisterCommand(Command command)
    {
      if (command == null) return false;
      command.m_plugin = this;
      Command.Register(command);
      return true;
    }
  }
}
