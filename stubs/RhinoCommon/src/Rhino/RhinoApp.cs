// Stand-in for RhinoCommon's Rhino.RhinoApp: the command line is text. WriteLine prints to Output (stdout);
// typed answers are read from InputSource (stdin by default), after any lines queued by RunScript.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rhino.Commands;

namespace Rhino
{
  public static partial class RhinoApp
  {
    static readonly Queue<string> s_script = new Queue<string>();
    public static TextReader InputSource { get; set; } = Console.In;
    public static TextWriter Output { get; set; } = Console.Out;
    /// <summary>Whether each line read is echoed after its prompt (useful when input is piped).</summary>
    public static bool EchoInput { get; set; }
    public static string CommandPrompt { get; set; } = "Command";
    public static string Name => "Rhinoceros";
    public static Version Version => new Version(7, 0, 0, 0);

    public static void WriteLine() => Output.WriteLine();
    public static void WriteLine(string message) => Output.WriteLine(message);
    public static void WriteLine(string format, object arg0) => Output.WriteLine(format, arg0);
    public static void WriteLine(string format, object arg0, object arg1) => Output.WriteLine(format, arg0, arg1);
    public static void WriteLine(string format, object arg0, object arg1, object arg2) => Output.WriteLine(format, arg0, arg1, arg2);
    public static void WriteLine(string format, params object[] args) => Output.WriteLine(format, args);
    public static void Write(string message) => Output.Write(message);
    public static void Write(string format, object arg0) => Output.Write(format, arg0);
    public static void Write(string format, params object[] args) => Output.Write(format, args);
    public static void SetCommandPrompt(string prompt) { CommandPrompt = prompt; }
    public static void SetCommandPrompt(string prompt, string promptDefault) { CommandPrompt = prompt; }
    public static void Wait() { }
    public static void SetFocusToMainWindow(RhinoDoc doc) { }
    public static void Exit() { Closing?.Invoke(null, EventArgs.Empty); }
    public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);
    public static bool InvokeRequired => false;

    public static event EventHandler Idle;
    public static event EventHandler Closing;
    public static event EventHandler Initialized;
    public static event EventHandler EscapeKeyPressed;
    internal static void RaiseIdle() => Raise(() => Idle?.Invoke(null, EventArgs.Empty));

    /// <summary>Raises one of Rhino's events: an exception a plug-in's handler throws is reported on the command line
    /// and the program goes on, as in Rhino.</summary>
    internal static void Raise(Action raise)
    {
      try { raise(); }
      catch (Exception e) { WriteLine("An exception was thrown in an event handler: " + e); }
    }

    /// <summary>The next typed line: first any lines queued by RunScript ("Pause" waits for a typed one), then InputSource (null at its end).</summary>
    internal static string ReadInputLine()
    {
      if (s_script.Count > 0 && !string.Equals(s_script.Peek(), "Pause", StringComparison.OrdinalIgnoreCase)) return s_script.Dequeue();
      if (s_script.Count > 0) s_script.Dequeue();
      var line = InputSource?.ReadLine();
      if (EchoInput && line != null) Output.WriteLine(line);
      return line;
    }
    internal static bool HasQueuedInput => s_script.Count > 0;

    /// <summary>
    /// Runs a macro: each word is one typed line ("_Enter"/"Enter" an empty line, "_Escape" a cancel; leading
    /// _ - ! are dropped; "quoted words" stay whole). When no command is running (or a script-runner command runs
    /// the script) and the first word names a registered command, that command runs with the other words as its
    /// answers; otherwise the words answer the running command's next prompts.
    /// </summary>
    public static bool RunScript(string script, bool echo) => RunScript(RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, script, echo);
    public static bool RunScript(string script, string mruDisplayString, bool echo) => RunScript(script, echo);
    public static bool RunScript(uint documentSerialNumber, string script, bool echo)
    {
      var words = SplitScript(script);
      if (words.Count == 0) return false;
      var doc = RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber) ?? RhinoDoc.ActiveDoc;
      if ((!Command.InCommand() || Command.InScriptRunnerCommand()) && Command.Find(words[0]) != null)
      {
        var name = words[0]; words.RemoveAt(0);
        foreach (var w in words) s_script.Enqueue(w);
        var rc = ExecuteCommand(doc, name);
        s_script.Clear();
        return rc != Result.UnknownCommand;
      }
      foreach (var w in words) s_script.Enqueue(w);
      return true;
    }
    static List<string> SplitScript(string script)
    {
      var words = new List<string>(); var sb = new StringBuilder(); bool quoted = false, any = false;
      foreach (var c in script ?? "")
      {
        if (c == '"') { quoted = !quoted; any = true; continue; }
        if (!quoted && char.IsWhiteSpace(c)) { if (any) words.Add(Word(sb.ToString())); sb.Clear(); any = false; continue; }
        sb.Append(c); any = true;
      }
      if (any) words.Add(Word(sb.ToString()));
      return words;
    }
    static string Word(string w)
    {
      var t = w.TrimStart('_', '-', '!');
      if (t.Equals("Enter", StringComparison.OrdinalIgnoreCase)) return "";
      if (t.Equals("Escape", StringComparison.OrdinalIgnoreCase)) return "cancel";
      return w.Length > 0 && (w[0] == '_' || w[0] == '-' || w[0] == '!') ? t : w;
    }

    /// <summary>Runs a registered command by English or local name (the host's command line); a name typed with a
    /// leading '-' runs it scripted (prompts on the command line instead of dialogs), as in Rhino.</summary>
    public static Result ExecuteCommand(RhinoDoc document, string commandName)
    {
      var cmd = Command.Find(commandName);
      if (cmd == null) { WriteLine("Unknown command: " + commandName); return Result.UnknownCommand; }
      return cmd.Execute(document ?? RhinoDoc.ActiveDoc, commandName.TrimStart('_').StartsWith("-") ? RunMode.Scripted : RunMode.Interactive);
    }
  }
}
