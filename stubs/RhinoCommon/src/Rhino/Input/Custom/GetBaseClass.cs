// Stand-in for RhinoCommon's Rhino.Input.Custom getters. Each Get prints its prompt (with options) and reads
// typed lines through RhinoApp (queued script words first, then RhinoApp.InputSource):
//   an empty line = Enter (the default, or Nothing when accepted, else Cancel); "cancel" = Escape;
//   an option's English name (or Name=Value) picks or sets that option; "x,y,z" or "x,y" a point;
//   a number; object ids (separated by spaces or commas) or "all" to pick objects; other text a string;
//   ">line" a line for the window shown beside the command line (see EtoText.TextUi).
// Unusable lines are reported and the prompt is asked again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;

namespace Rhino.Input
{
  public enum GetResult
  {
    NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Color = 5, Undo = 6, Miss = 7, Point = 8, Point2d = 9,
    Line2d = 10, Rectangle2d = 11, Object = 12, String = 13, CustomMessage = 14, Timeout = 15, Circle = 16, Plane = 17,
    Cylinder = 18, Sphere = 19, Angle = 20, Distance = 21, Direction = 22, Frame = 23, ExitRhino = 0x0FFFFFFF,
  }
}

namespace Rhino.Input.Custom
{
  public partial class OptionToggle
  {
    public OptionToggle(bool initialValue, string offValue, string onValue) { CurrentValue = initialValue; OffValue = offValue; OnValue = onValue; }
    public bool CurrentValue { get; set; }
    internal string OffValue { get; }
    internal string OnValue { get; }
  }
  public partial class OptionInteger
  {
    public OptionInteger(int initialValue) { CurrentValue = initialValue; }
    public OptionInteger(int initialValue, int lowerLimit, int upperLimit) { CurrentValue = initialValue; Lower = lowerLimit; Upper = upperLimit; }
    public OptionInteger(int initialValue, bool setLowerLimit, int limit) { CurrentValue = initialValue; if (setLowerLimit) Lower = limit; else Upper = limit; }
    public int CurrentValue { get; set; }
    internal int? Lower { get; } internal int? Upper { get; }
  }
  public partial class OptionDouble
  {
    public OptionDouble(double initialValue) { CurrentValue = initialValue; }
    public OptionDouble(double initialValue, double lowerLimit, double upperLimit) { CurrentValue = initialValue; Lower = lowerLimit; Upper = upperLimit; }
    public OptionDouble(double initialValue, bool setLowerLimit, double limit) { CurrentValue = initialValue; if (setLowerLimit) Lower = limit; else Upper = limit; }
    public double CurrentValue { get; set; }
    internal double? Lower { get; } internal double? Upper { get; }
  }

  public partial class CommandLineOption
  {
    internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }
    public int Index { get; }
    public string EnglishName { get; }
    /// <summary>
    /// Always the English name in this stub, whereas RhinoCommon returns the option's name in the
    /// current Rhino language.
    /// </summary>
    public string LocalName => EnglishName;
    public int CurrentListOptionIndex { get; internal set; } = -1;
    public string StringOptionValue { get; internal set; }
    internal string Value;
    internal string[] List;
    internal OptionToggle Toggle; internal OptionInteger Integer; internal OptionDouble Double;
    public override string ToString() => EnglishName;
  }

  public partial class GetBaseClass : IDisposable
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    string m_prompt = "", m_promptDefault;
    bool m_acceptNothing, m_acceptNumber, m_acceptZero = true, m_acceptString, m_acceptPoint;
    protected internal GetResult m_result = GetResult.NoResult;
    internal double m_number = RhinoMath.UnsetValue;
    internal string m_string;
    internal Geometry.Point3d m_point = Geometry.Point3d.Unset;
    CommandLineOption m_option;

    public void SetCommandPrompt(string prompt) { m_prompt = prompt ?? ""; }
    public void SetCommandPromptDefault(string defaultValue) { m_promptDefault = defaultValue; }
    public void AcceptNothing(bool enable) { m_acceptNothing = enable; }
    public void AcceptNumber(bool enable, bool acceptZero) { m_acceptNumber = enable; m_acceptZero = acceptZero; }
    public void AcceptString(bool enable) { m_acceptString = enable; }
    public void AcceptPoint(bool enable) { m_acceptPoint = enable; }
    public void AcceptEnterWhenDone(bool enable) { m_acceptNothing |= enable; }
    public bool EnableTransparentCommands(bool enable) => true;
    internal bool AcceptsNothing => m_acceptNothing;
    internal bool AcceptsNumber => m_acceptNumber;
    internal bool AcceptsString => m_acceptString;
    internal bool AcceptsPoint => m_acceptPoint;

    CommandLineOption NewOption(string englishName)
    {
      var o = new CommandLineOption(m_options.Count + 1, englishName);
      m_options.Add(o);
      return o;
    }
    public int AddOption(string englishOption) => NewOption(englishOption).Index;
    public int AddOption(string englishOption, string englishOptionValue) { var o = NewOption(englishOption); o.Value = englishOptionValue; return o.Index; }
    /// <summary>
    /// hiddenFromCommandLine is ignored in this stub, so the option is still listed in the prompt;
    /// RhinoCommon leaves a hidden option off the command line.
    /// </summary>
    public int AddOption(string englishOption, string englishOptionValue, bool hiddenFromCommandLine) => AddOption(englishOption, englishOptionValue);
    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) { var o = NewOption(englishName); o.Toggle = toggleValue; return o.Index; }
    public int AddOptionInteger(string englishName, ref OptionInteger intValue) { var o = NewOption(englishName); o.Integer = intValue; return o.Index; }
    /// <summary>
    /// The prompt argument is dropped in this stub; RhinoCommon shows it when it asks for the
    /// option's value.
    /// </summary>
    public int AddOptionInteger(string englishName, ref OptionInteger intValue, string prompt) => AddOptionInteger(englishName, ref intValue);
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) { var o = NewOption(englishName); o.Double = numberValue; return o.Index; }
    /// <summary>
    /// Drops the prompt argument in the same way as the integer overload.
    /// </summary>
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue, string prompt) => AddOptionDouble(englishName, ref numberValue);
    public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
    {
      var o = NewOption(englishOptionName); o.List = listValues.ToArray(); o.CurrentListOptionIndex = listCurrentIndex;
      return o.Index;
    }
    public int AddOptionEnumList<T>(string englishOptionName, T defaultValue) where T : struct, IConvertible
    {
      var names = Enum.GetNames(typeof(T));
      return AddOptionList(englishOptionName, names, Array.IndexOf(names, defaultValue.ToString()));
    }
    public int AddOptionEnumList<T>(string englishOptionName, T defaultValue, T[] include) where T : struct, IConvertible
    {
      var names = include.Select(x => x.ToString()).ToArray();
      return AddOptionList(englishOptionName, names, Array.IndexOf(names, defaultValue.ToString()));
    }
    public T GetSelectedEnumValue<T>() where T : struct, IConvertible
    {
      var o = m_option;
      return (T)Enum.Parse(typeof(T), o.List[o.CurrentListOptionIndex]);
    }
    public void ClearCommandOptions() => m_options.Clear();
    public CommandLineOption Option() => m_option;
    public int OptionIndex() => m_option?.Index ?? -1;
    public GetResult Result() => m_result;
    /// <summary>As Rhino's SDK documents it: Cancel and ExitRhino map to themselves, every other result (Enter included) is Success.</summary>
    public Result CommandResult()
    {
      switch (m_result)
      {
        case GetResult.Cancel: return Commands.Result.Cancel;
        case GetResult.ExitRhino: return Commands.Result.ExitRhino;
        default: return Commands.Result.Success;
      }
    }
    public double Number() => m_number;
    public string StringResult() => m_string;
    public Geometry.Point3d Point() => m_point;
    /// <summary>
    /// An empty body in this stub; RhinoCommon's Dispose releases the native getter behind the
    /// object.
    /// </summary>
    public void Dispose() { }

    internal string PromptText(string extra = null)
    {
      var sb = new System.Text.StringBuilder(m_prompt);
      if (!string.IsNullOrEmpty(extra)) sb.Append(" <" + extra + ">");
      else if (!string.IsNullOrEmpty(m_promptDefault)) sb.Append(" <" + m_promptDefault + ">");
      if (m_options.Count > 0)
      {
        sb.Append(" (");
        foreach (var o in m_options)
        {
          sb.Append(' ').Append(o.EnglishName);
          if (o.Toggle != null) sb.Append('=').Append(o.Toggle.CurrentValue ? o.Toggle.OnValue : o.Toggle.OffValue);
          else if (o.Integer != null) sb.Append('=').Append(o.Integer.CurrentValue);
          else if (o.Double != null) sb.Append('=').Append(o.Double.CurrentValue.ToString(CultureInfo.InvariantCulture));
          else if (o.List != null && o.CurrentListOptionIndex >= 0 && o.CurrentListOptionIndex < o.List.Length) sb.Append('=').Append(o.List[o.CurrentListOptionIndex]);
          else if (o.Value != null) sb.Append('=').Append(o.Value);
        }
        sb.Append(" )");
      }
      return sb.Append(": ").ToString();
    }

    internal static bool TryParseNumber(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    /// <summary>An option named by the line (unique prefix allowed), with a value after "=" if given.</summary>
    bool TryOption(string line)
    {
      var name = line; string value = null;
      int eq = line.IndexOf('=');
      if (eq > 0) { name = line.Substring(0, eq).Trim(); value = line.Substring(eq + 1).Trim(); }
      var exact = m_options.Where(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase)).ToList();
      var matches = exact.Count > 0 ? exact : m_options.Where(o => o.EnglishName.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
      if (matches.Count != 1) return false;
      var opt = matches[0];
      if (opt.Toggle != null)
      {
        if (value == null) opt.Toggle.CurrentValue = !opt.Toggle.CurrentValue;
        else if (string.Equals(value, opt.Toggle.OnValue, StringComparison.OrdinalIgnoreCase) || value == "true" || value == "yes") opt.Toggle.CurrentValue = true;
        else if (string.Equals(value, opt.Toggle.OffValue, StringComparison.OrdinalIgnoreCase) || value == "false" || value == "no") opt.Toggle.CurrentValue = false;
        else return false;
      }
      else if (opt.Integer != null || opt.Double != null)
      {
        if (value == null) { RhinoApp.Write(opt.EnglishName + ": "); value = RhinoApp.ReadInputLine(); if (value == null) return false; }
        if (!TryParseNumber(value.Trim(), out var d)) { RhinoApp.WriteLine("Invalid number."); return true; }
        if (opt.Integer != null)
        {
          int i = (int)Math.Round(d);
          if ((opt.Integer.Lower.HasValue && i < opt.Integer.Lower) || (opt.Integer.Upper.HasValue && i > opt.Integer.Upper)) { RhinoApp.WriteLine("Value out of range."); return true; }
          opt.Integer.CurrentValue = i;
        }
        else
        {
          if ((opt.Double.Lower.HasValue && d < opt.Double.Lower) || (opt.Double.Upper.HasValue && d > opt.Double.Upper)) { RhinoApp.WriteLine("Value out of range."); return true; }
          opt.Double.CurrentValue = d;
        }
      }
      else if (opt.List != null)
      {
        if (value == null) { RhinoApp.Write(opt.EnglishName + " ( " + string.Join(" ", opt.List) + " ): "); value = RhinoApp.ReadInputLine(); if (value == null) return false; value = value.Trim(); }
        int idx = Array.FindIndex(opt.List, s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
        if (idx < 0) { RhinoApp.WriteLine("Unknown value: " + value); return true; }
        opt.CurrentListOptionIndex = idx;
      }
      else if (value != null) opt.StringOptionValue = value;
      m_option = opt;
      return true;
    }

    /// <summary>
    /// The prompt loop shared by every getter. parse returns the result for a line it understands, or null.
    /// onEnter returns the result of an empty line, or null to use Nothing/Cancel.
    /// </summary>
    internal GetResult ReadAnswer(Func<string, GetResult?> parse, Func<GetResult?> onEnter = null, string defaultText = null)
    {
      m_option = null;
      while (true)
      {
        RhinoApp.Write(PromptText(defaultText));
        var raw = RhinoApp.ReadInputLine();
        if (raw == null) return m_result = GetResult.Cancel;
        var line = raw.Trim();
        if (line.Length == 0)
        {
          var d = onEnter?.Invoke();
          if (d.HasValue) return m_result = d.Value;
          return m_result = m_acceptNothing ? GetResult.Nothing : GetResult.Cancel;
        }
        if (line.Equals("cancel", StringComparison.OrdinalIgnoreCase) || line.Equals("escape", StringComparison.OrdinalIgnoreCase)) return m_result = GetResult.Cancel;
        if (line.StartsWith(">") && RhinoApp.WindowLine?.Invoke(line.Substring(1)) == true) continue;
        if (m_options.Count > 0 && TryOption(line)) { if (m_option != null) return m_result = GetResult.Option; continue; }
        var r = parse(line);
        if (r.HasValue) return m_result = r.Value;
        if (m_acceptNumber && TryParseNumber(line, out var n) && (m_acceptZero || n != 0)) { m_number = n; return m_result = GetResult.Number; }
        if (m_acceptPoint && Geometry.Point3d.TryParse(line, out var p)) { m_point = p; return m_result = GetResult.Point; }
        if (m_acceptString) { m_string = raw; return m_result = GetResult.String; }
        RhinoApp.WriteLine("Unknown command option or input: \"" + line + "\"");
      }
    }
  }
}
