// Stand-in for RhinoCommon's Rhino.UI.Panels, RhinoEtoApp and EtoExtensions. A registered panel is created once per document;
// opening it shows it as Rhino's text screen shows a window (the Eto platform prints its controls and reads
// lines until "cancel"), then it is hidden again; opened while a command runs, it is shown once the command line waits.
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.PlugIns;

namespace Rhino.UI
{
  public enum ShowPanelReason { Active = 0, ByUser = 1 }

  /// <summary>Implemented by a panel that wants to know when it is shown, hidden or closed.</summary>
  public partial interface IPanel
  {
    void PanelShown(uint documentSerialNumber, ShowPanelReason reason);
    void PanelHidden(uint documentSerialNumber, ShowPanelReason reason);
    void PanelClosing(uint documentSerialNumber, bool onCloseDocument);
  }

  public static partial class Panels
  {
    sealed class Registration
    {
      public PlugIn PlugIn; public Type PanelType; public string Caption; public System.Drawing.Icon Icon;
      public readonly Dictionary<uint, object> Instances = new Dictionary<uint, object>();
    }

    static readonly Dictionary<Guid, Registration> s_panels = new Dictionary<Guid, Registration>();
    static Guid s_showing = Guid.Empty;

    /// <summary>Registers a panel class under its Guid, with its caption and icon.</summary>
    public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
    {
      s_panels[panelType.GUID] = new Registration { PlugIn = plugin, PanelType = panelType, Caption = caption, Icon = icon };
    }

    public static bool IsPanelVisible(Type panelType) => IsPanelVisible(panelType.GUID);
    public static bool IsPanelVisible(Guid panelId) => s_showing == panelId;
    /// <summary>Whether a panel is on screen now.</summary>
    public static bool IsShowing(ShowPanelReason reason) => s_showing != Guid.Empty;

    /// <summary>The document's instance of a registered panel, created on first use; null when not registered or its plug-in is not loaded.</summary>
    public static object GetPanel(Guid panelId, RhinoDoc rhinoDoc)
    {
      if (!s_panels.TryGetValue(panelId, out var reg) || !reg.PlugIn.IsLoaded) return null;
      uint sn = rhinoDoc?.RuntimeSerialNumber ?? 0;
      if (!reg.Instances.TryGetValue(sn, out var panel))
      {
        var withSerial = reg.PanelType.GetConstructor(new[] { typeof(uint) });
        panel = withSerial != null ? withSerial.Invoke(new object[] { sn }) : Activator.CreateInstance(reg.PanelType);
        reg.Instances[sn] = panel;
      }
      return panel;
    }

    static readonly Dictionary<Guid, uint> s_pending = new Dictionary<Guid, uint>();

    /// <summary>
    /// Shows a registered panel of the active document until it is closed ("cancel"); unknown ids do nothing.
    /// Rhino's OpenPanel returns at once and the panel stays beside the command line, so a panel opened while a
    /// command runs is shown when the command line next waits (Rhino's idle): the command's own prompts come
    /// first, and the panel's buttons can then run commands. It is shown for the document it was opened in.
    /// </summary>
    public static void OpenPanel(Guid panelId, bool makeSelectedPanel)
    {
      if (Rhino.Commands.Command.InCommand())
      {
        if (s_pending.Count == 0) RhinoApp.Idle += ShowPending;
        s_pending[panelId] = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
        return;
      }
      if (s_showing == panelId || !(GetPanel(panelId, RhinoDoc.ActiveDoc) is Control control)) return;
      uint sn = RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;
      var previous = s_showing;
      s_showing = panelId;
      var window = new Form { Title = s_panels[panelId].Caption, Content = control };
      try
      {
        (control as IPanel)?.PanelShown(sn, ShowPanelReason.Active);
        window.Show();
      }
      finally
      {
        window.Content = null;
        s_showing = previous;
        (control as IPanel)?.PanelHidden(sn, ShowPanelReason.ByUser);
      }
    }

    static void ShowPending(object sender, EventArgs e)
    {
      RhinoApp.Idle -= ShowPending;
      var pending = new Dictionary<Guid, uint>(s_pending);
      s_pending.Clear();
      foreach (var p in pending)
        if ((RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0) == p.Value) OpenPanel(p.Key, true);
    }
  }

  /// <summary>Rhino's Eto application: its main window owns the plug-ins' dialogs.</summary>
  public static partial class RhinoEtoApp
  {
    static Window s_mainWindow;
    /// <summary>Rhino's main window; it is never shown here, only named as the owner of dialogs.</summary>
    public static Window MainWindow => s_mainWindow ?? (s_mainWindow = new Form { Title = RhinoApp.Name });
  }

  public static partial class EtoExtensions
  {
    static readonly Dictionary<string, Eto.Drawing.Point> s_positions = new Dictionary<string, Eto.Drawing.Point>();
    public static Eto.Drawing.Color ToEto(this System.Drawing.Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);
    /// <summary>Keeps the window's position under its type name for this session.</summary>
    public static void SavePosition(this Window window) { s_positions[window.GetType().FullName] = window.Location; }
    /// <summary>Moves the window to its saved position; false when none was saved.</summary>
    public static bool RestorePosition(this Window window)
    {
      if (!s_positions.TryGetValue(window.GetType().FullName, out var location)) return false;
      window.Location = location;
      return true;
    }
  }

  /// <summary>An English name with its local name, as Rhino's localized options take them.</summary>
  public partial class LocalizeStringPair
  {
    public LocalizeStringPair(string english, string local) { English = english; Local = local; }
    public string English { get; }
    public string Local { get; }
    public override string ToString() => Local;
  }
}
