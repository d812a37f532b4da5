// Stand-in for RhinoCommon's Rhino.Commands: the Command base class with Rhino's begin/end events, and a
// registry of the commands the host runs by name (a plug-in's, made at its load, and those PlugIn.RegisterCommand adds).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.PlugIns;

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4, CancelModelessDialog = 5, ExitRhino = 0x0FFFFFFF }
  public enum RunMode { Interactive = 0, Scripted = 1 }
  [Flags] public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16 }

  [AttributeUsage(AttributeTargets.Class)]
  public partial class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }
    public Style Styles { get; }
  }

  public partial class CommandEventArgs : EventArgs
  {
    internal CommandEventArgs(Command command, RhinoDoc doc, Result result) { m_command = command; Document = doc; CommandResult = result; }
    readonly Command m_command;
    public string CommandEnglishName => m_command.EnglishName;
    public Guid CommandId => m_command.Id;
    public Result CommandResult { get; }
    public RhinoDoc Document { get; }
    public uint DocumentSerialNumber => Document?.RuntimeSerialNumber ?? 0;
  }

  public abstract partial class Command
  {
    static readonly List<Command> s_commands = new List<Command>();
    static readonly Stack<Command> s_running = new Stack<Command>();

    /// <summary>A command made is not yet registered: the host registers a plug-in's (a later one with the same name wins).</summary>
    protected Command() { }
    public abstract string EnglishName { get; }
    public virtual string LocalName => EnglishName;
    public virtual Guid Id => GetType().GUID;
    internal PlugIn m_plugin;
    /// <summary>The plug-in that registered the command (PlugIn.RegisterCommand), else the plug-in of its assembly.</summary>
    public PlugIn PlugIn => m_plugin ?? PlugIn.ForAssembly(GetType().Assembly);
    public PersistentSettings Settings => PlugIn?.Settings.AddChild("Commands").AddChild(EnglishName);
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    public static event EventHandler<CommandEventArgs> BeginCommand;
    public static event EventHandler<CommandEventArgs> EndCommand;
    public static event EventHandler<UndoRedoEventArgs> UndoRedo;

    public static bool InCommand() => s_running.Count > 0;
    public static bool InScriptRunnerCommand() => s_running.Count > 0 && s_running.Peek().GetType().GetCustomAttributes(typeof(CommandStyleAttribute), true).OfType<CommandStyleAttribute>().Any(a => (a.Styles & Style.ScriptRunner) != 0);
    public static string LookupCommandName(Guid commandId, bool englishName) { var c = GetRegistered().FirstOrDefault(x => x.Id == commandId); return c == null ? null : englishName ? c.EnglishName : c.LocalName; }

    public static void Register(Command command) { lock (s_commands) { s_commands.Remove(command); s_commands.Add(command); } }
    public static Command[] GetRegistered() { lock (s_commands) return s_commands.ToArray(); }
    /// <summary>The latest registered command with this English or local name (case-insensitive).</summary>
    public static Command Find(string name)
    {
      if (string.IsNullOrEmpty(name)) return null;
      var n = name.TrimStart('_', '-', '!');
      var all = GetRegistered();
      for (int i = all.Length - 1; i >= 0; i--)
        if (string.Equals(all[i].EnglishName, n, StringComparison.OrdinalIgnoreCase) || string.Equals(all[i].LocalName, n, StringComparison.OrdinalIgnoreCase)) return all[i];
      return null;
    }

    /// <summary>Runs the command as Rhino does: BeginCommand, RunCommand, EndCommand (with the result).</summary>
    internal static readonly HashSet<Guid> PostPicked = new HashSet<Guid>();
    internal Result Execute(RhinoDoc doc, RunMode mode)
    {
      s_running.Push(this);
      Result rc = Result.Failure;
      try
      {
        BeginCommand?.Invoke(this, new CommandEventArgs(this, doc, Result.Success));
        rc = RunCommand(doc, mode);
      }
      finally
      {
        s_running.Pop();
        // As in Rhino, objects picked at a command's prompts are unselected when the command ends; preselected ones stay.
        if (s_running.Count == 0 && doc != null)
        {
          foreach (var id in PostPicked) { var o = doc.Objects.FindId(id); if (o != null && o.IsSelected(false) > 0) doc.Objects.Select(id, false); else if (o == null && doc.Objects.FindGrip(id) is DocObjects.GripObject g) g.m_selected = false; }
          PostPicked.Clear();
        }
        EndCommand?.Invoke(this, new CommandEventArgs(this, doc, rc));
      }
      return rc;
    }
    public override string ToString() => EnglishName;
  }
}
