// Stand-in for RhinoCommon's Rhino.PlugIns.PlugIn and PersistentSettings. A plug-in's settings are kept in one
// XML file per plug-in (under RHINO_STUB_SETTINGS_DIR, or the user's application-data folder) and written
// whenever a value changes. The host loads plug-ins with PlugIn.LoadPlugIn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Rhino.PlugIns
{
  /// <summary>
  /// Each plug-in adds itself to one shared list when it is constructed. The host's LoadPlugIn runs
  /// OnLoad once, and ShutdownPlugIns runs OnShutdown, closes the plug-in's panels and saves the
  /// settings of each loaded plug-in. Settings are read from the plug-in's file on first use. Child
  /// sections have no file of their own, so a change in any of them saves the whole tree through
  /// its root.
  /// </summary>
  public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }

  public abstract partial class PlugIn
  {
    static readonly List<PlugIn> s_plugins = new List<PlugIn>();
    PersistentSettings m_settings;
    protected PlugIn() { lock (s_plugins) s_plugins.Add(this); }

    public Assembly Assembly => GetType().Assembly;
    /// <summary>The assembly's Guid attribute, as Rhino reads it.</summary>
    public Guid Id
    {
      get
      {
        var g = Assembly.GetCustomAttribute<GuidAttribute>();
        return g != null && Guid.TryParse(g.Value, out var id) ? id : GetType().GUID;
      }
    }
    public string Name => Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title is string t && t.Length > 0 ? t : Assembly.GetName().Name;
    public string Version => Assembly.GetName().Version?.ToString() ?? "1.0.0.0";
    public string Description => Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? "";
    public bool IsLoaded { get; private set; }
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    protected virtual void OnShutdown() { }

    public string SettingsDirectory
    {
      get
      {
        var root = Environment.GetEnvironmentVariable("RHINO_STUB_SETTINGS_DIR");
        if (string.IsNullOrEmpty(root)) root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RhinoStub");
        return Path.Combine(root, "Plug-ins", Name + " (" + Id + ")", "settings");
      }
    }
    string SettingsFile => Path.Combine(SettingsDirectory, "settings.xml");
    public PersistentSettings Settings => m_settings ?? (m_settings = PersistentSettings.Load(SettingsFile));
    public void SaveSettings() => Settings.SaveNow();
    public Commands.Command[] GetCommands() => Commands.Command.GetRegistered().Where(c => c.GetType().Assembly == Assembly).ToArray();

    public static PlugIn Find(Guid plugInId) { lock (s_plugins) return s_plugins.LastOrDefault(p => p.Id == plugInId); }
    public static PlugIn Find(Assembly pluginAssembly) => ForAssembly(pluginAssembly);
    internal static PlugIn ForAssembly(Assembly assembly) { lock (s_plugins) return s_plugins.LastOrDefault(p => p.Assembly == assembly); }
    /// <summary>
    /// This stub only finds a plug-in object already constructed in this process, so an unknown id
    /// gives false. Rhino itself can also load an installed plug-in that is not loaded yet.
    /// </summary>
    public static bool LoadPlugIn(Guid pluginId) { var p = Find(pluginId); return p != null && LoadPlugIn(p, out _) == LoadReturnCode.Success; }
    /// <summary>The host's call: runs OnLoad once and reports its code and message.</summary>
    public static LoadReturnCode LoadPlugIn(PlugIn plugIn, out string errorMessage)
    {
      errorMessage = "";
      if (plugIn.IsLoaded) return LoadReturnCode.Success;
      var rc = plugIn.OnLoad(ref errorMessage);
      plugIn.IsLoaded = rc == LoadReturnCode.Success;
      return rc;
    }
    public static void ShutdownPlugIns()
    {
      PlugIn[] all; lock (s_plugins) all = s_plugins.Where(p => p.IsLoaded).ToArray();
      foreach (var p in all) { p.OnShutdown(); UI.Panels.ClosePanels(p); p.m_settings?.SaveNow(); p.IsLoaded = false; }
    }
  }

}

namespace Rhino
{
  /// <summary>Named values and child sections; a change is written to the owning file at once.</summary>
  public partial class PersistentSettings
  {
    readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
    readonly Dictionary<string, PersistentSettings> m_children = new Dictionary<string, PersistentSettings>();
    readonly PersistentSettings m_root; readonly string m_file;
    PersistentSettings(PersistentSettings root, string file) { m_root = root ?? this; m_file = file; }

    internal static PersistentSettings Load(string file)
    {
      var s = new PersistentSettings(null, file);
      try { if (File.Exists(file)) s.ReadXml(XElement.Load(file)); }
      catch (Exception) { }
      return s;
    }
    void ReadXml(XElement e)
    {
      foreach (var v in e.Elements("entry")) m_values[(string)v.Attribute("key")] = v.Value;
      foreach (var c in e.Elements("child")) { var child = new PersistentSettings(m_root, null); child.ReadXml(c); m_children[(string)c.Attribute("key")] = child; }
    }
    XElement ToXml(string name, string key)
    {
      var e = new XElement(name);
      if (key != null) e.SetAttributeValue("key", key);
      foreach (var kv in m_values) e.Add(new XElement("entry", new XAttribute("key", kv.Key), kv.Value));
      foreach (var kv in m_children) e.Add(kv.Value.ToXml("child", kv.Key));
      return e;
    }
    internal void SaveNow()
    {
      if (m_root != this) { m_root.SaveNow(); return; }
      if (m_file == null) return;
      Directory.CreateDirectory(Path.GetDirectoryName(m_file));
      ToXml("settings", null).Save(m_file);
    }

    public IEnumerable<string> Keys => m_values.Keys.ToList();
    public bool ContainsKey(string key) => m_values.ContainsKey(key);
    public void DeleteItem(string key) { if (m_values.Remove(key)) SaveNow(); }
    public PersistentSettings AddChild(string key)
    {
      if (!m_children.TryGetValue(key, out var c)) { c = new PersistentSettings(m_root, null); m_children[key] = c; }
      return c;
    }

    void Set(string key, string value) { m_values[key] = value; SaveNow(); }
    bool TryGet(string key, out string value) => m_values.TryGetValue(key, out value);
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public void SetString(string key, string value) => Set(key, value ?? "");
    public void SetInteger(string key, int value) => Set(key, value.ToString(Inv));
    public void SetDouble(string key, double value) => Set(key, value.ToString("R", Inv));
    public void SetBool(string key, bool value) => Set(key, value ? "true" : "false");
    public void SetGuid(string key, Guid value) => Set(key, value.ToString());
    public void SetDate(string key, DateTime value) => Set(key, value.ToString("o", Inv));
    public void SetEnumValue<T>(string key, T value) where T : struct, IConvertible => Set(key, value.ToString());
    public void SetDefault(string key, string value) { if (!m_values.ContainsKey(key)) m_values[key] = value; }
    public void SetDefault(string key, bool value) { if (!m_values.ContainsKey(key)) m_values[key] = value ? "true" : "false"; }
    public void SetDefault(string key, int value) { if (!m_values.ContainsKey(key)) m_values[key] = value.ToString(Inv); }
    public void SetDefault(string key, double value) { if (!m_values.ContainsKey(key)) m_values[key] = value.ToString("R", Inv); }

    public bool TryGetString(string key, out string value) => TryGet(key, out value);
    public bool TryGetInteger(string key, out int value) { value = 0; return TryGet(key, out var s) && int.TryParse(s, NumberStyles.Integer, Inv, out value); }
    public bool TryGetDouble(string key, out double value) { value = 0; return TryGet(key, out var s) && double.TryParse(s, NumberStyles.Float, Inv, out value); }
    public bool TryGetBool(string key, out bool value) { value = false; return TryGet(key, out var s) && bool.TryParse(s, out value); }
    public bool TryGetGuid(string key, out Guid value) { value = Guid.Empty; return TryGet(key, out var s) && Guid.TryParse(s, out value); }
    public bool TryGetDate(string key, out DateTime value) { value = default(DateTime); return TryGet(key, out var s) && DateTime.TryParse(s, Inv, DateTimeStyles.RoundtripKind, out value); }
    public bool TryGetStringList(string key, out string[] value) { value = null; if (!TryGet(key, out var s)) return false; value = s.Length == 0 ? new string[0] : s.Split('\u001f'); return true; }
    public bool TryGetEnumValue<T>(string key, out T value) where T : struct, IConvertible { value = default(T); return TryGet(key, out var s) && Enum.TryParse(s, out value); }

    public string GetString(string key) => TryGetString(key, out var v) ? v : throw new KeyNotFoundException(key);
    public string GetString(string key, string defaultValue) => TryGetString(key, out var v) ? v : defaultValue;
    public int GetInteger(string key) => TryGetInteger(key, out var v) ? v : throw new KeyNotFoundException(key);
    public int GetInteger(string key, int defaultValue) => TryGetInteger(key, out var v) ? v : defaultValue;
    public double GetDouble(string key) => TryGetDouble(key, out var v) ? v : throw new KeyNotFoundException(key);
    public double GetDouble(string key, double defaultValue) => TryGetDouble(key, out var v) ? v : defaultValue;
    public bool GetBool(string key) => TryGetBool(key, out var v) ? v : throw new KeyNotFoundException(key);
    public bool GetBool(string key, bool defaultValue) => TryGetBool(key, out var v) ? v : defaultValue;
    public Guid GetGuid(string key) => TryGetGuid(key, out var v) ? v : throw new KeyNotFoundException(key);
    public Guid GetGuid(string key, Guid defaultValue) => TryGetGuid(key, out var v) ? v : defaultValue;
    public DateTime GetDate(string key) => TryGetDate(key, out var v) ? v : throw new KeyNotFoundException(key);
    public DateTime GetDate(string key, DateTime defaultValue) => TryGetDate(key, out var v) ? v : defaultValue;
    public string[] GetStringList(string key) => TryGetStringList(key, out var v) ? v : throw new KeyNotFoundException(key);
    public string[] GetStringList(string key, string[] defaultValue) => TryGetStringList(key, out var v) ? v : defaultValue;
    public T GetEnumValue<T>(string key) where T : struct, IConvertible => TryGetEnumValue<T>(key, out var v) ? v : throw new KeyNotFoundException(key);
    public T GetEnumValue<T>(string key, T defaultValue) where T : struct, IConvertible => TryGetEnumValue<T>(key, out var v) ? v : defaultValue;
  }
}
