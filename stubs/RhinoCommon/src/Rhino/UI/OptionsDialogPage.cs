// Stand-in for RhinoCommon's Rhino.UI.OptionsDialogPage: a page of Rhino's Options dialog that a plug-in gives in
// PlugIn.OptionsDialogPages. Showing a page (the host's Options command) puts its PageControl in a dialog with
// OK (OnApply, closes when it returns true), Cancel (OnCancel) and Help (OnHelp), shown by the Eto platform.
using Eto.Forms;

namespace Rhino.UI
{
  public abstract partial class OptionsDialogPage
  {
    protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }
    public string EnglishPageTitle { get; }
    public virtual string LocalPageTitle => EnglishPageTitle;
    /// <summary>The page's Eto control.</summary>
    public virtual object PageControl => null;
    public virtual bool OnApply() => true;
    public virtual void OnCancel() { }
    public virtual bool ShowDefaultsButton => false;
    public virtual void OnDefaults() { }
    public virtual void OnHelp() { }

    /// <summary>Shows the page in a dialog until OK (applied) or Cancel; true when applied.</summary>
    public static bool Show(OptionsDialogPage page)
    {
      var dialog = new Dialog<bool> { Title = "Options - " + page.LocalPageTitle };
      var ok = new Button { Text = "OK" };
      var cancel = new Button { Text = "Cancel" };
      var help = new Button { Text = "Help" };
      ok.Click += (s, e) => { if (page.OnApply()) dialog.Close(true); };
      cancel.Click += (s, e) => { page.OnCancel(); dialog.Close(false); };
      help.Click += (s, e) => page.OnHelp();
      var buttons = new StackLayout { Orientation = Orientation.Horizontal, Items = { ok, cancel, help } };
      if (page.ShowDefaultsButton)
      {
        var defaults = new Button { Text = "Restore Defaults" };
        defaults.Click += (s, e) => page.OnDefaults();
        buttons.Items.Add(defaults);
      }
      var layout = new DynamicLayout();
      layout.Add(page.PageControl as Control);
      layout.Add(buttons);
      dialog.Content = layout;
      dialog.DefaultButton = ok;
      dialog.AbortButton = cancel;
      try { return dialog.ShowModal(RhinoEtoApp.MainWindow); }
      finally { dialog.Content = null; }
    }
  }
}
