// Stand-in for RhinoCommon's Rhino.UI.SaveFileDialog: shown as Eto's save-file dialog (the Eto platform asks for
// the file name as a typed line). The filter is Rhino's "Name|*.ext|Name|*.ext" text.
using System;
using System.Linq;

namespace Rhino.UI
{
  public partial class SaveFileDialog
  {
    public SaveFileDialog() { }
    public string Filter { get; set; }
    public string Title { get; set; }
    public string DefaultExt { get; set; }
    public string FileName { get; set; }
    public string InitialDirectory { get; set; }

    /// <summary>True when a file name was chosen; FileName holds it (DefaultExt added when it has no extension).</summary>
    public bool ShowSaveDialog()
    {
      var dialog = new Eto.Forms.SaveFileDialog { Title = Title, FileName = FileName };
      if (!string.IsNullOrEmpty(InitialDirectory)) dialog.Directory = new Uri(System.IO.Path.GetFullPath(InitialDirectory));
      var parts = (Filter ?? "").Split('|');
      for (int i = 0; i + 1 < parts.Length; i += 2)
        if (parts[i].Length > 0) dialog.Filters.Add(new Eto.Forms.FileFilter(parts[i], parts[i + 1].Split(';').Select(p => p.Trim().TrimStart('*')).ToArray()));
      if (dialog.ShowDialog(RhinoEtoApp.MainWindow) != Eto.Forms.DialogResult.Ok) return false;
      FileName = dialog.FileName;
      if (!string.IsNullOrEmpty(DefaultExt) && !System.IO.Path.HasExtension(FileName)) FileName += DefaultExt.StartsWith(".") ? DefaultExt : "." + DefaultExt;
      return true;
    }
  }
}
