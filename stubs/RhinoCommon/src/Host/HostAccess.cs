// Stand-in support for the host program (stubs/RhinoHost), which plays Rhino's part: it reads the command line
// through RhinoApp's internal members, raises the idle event, and takes back the commands of a plug-in whose
// load failed, as Rhino unloads it.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RhinoHost")]

namespace Rhino.Commands
{
  public abstract partial class Command
  {
    /// <summary>Removes a command from the registry (a plug-in that failed to load keeps no commands).</summary>
    internal static void Unregister(Command command) { lock (s_commands) s_commands.Remove(command); }
  }
}
