// Stand-in support for the host program (stubs/RhinoHost), which plays Rhino's part: it reads the command line
// through RhinoApp's internal members, raises the idle event, takes back the commands of a plug-in whose
// load failed, as Rhino unloads it, starts with no script lines queued, and gives a window beside the command
// line its lines.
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

namespace Rhino
{
  public static partial class RhinoApp
  {
    /// <summary>A new Rhino has no script lines queued (RunScript) from an earlier one.</summary>
    internal static void ClearScript() => s_script.Clear();

    /// <summary>The window shown beside the command line: a line typed at a prompt with a leading '>' is for it (true when one took it).</summary>
    internal static System.Func<string, bool> WindowLine { get; set; }
  }
}
