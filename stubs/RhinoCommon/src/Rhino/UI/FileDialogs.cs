// Stand-in for RhinoCommon's Rhino.UI.OpenFileDialog: the title is printed and the file name is read as a typed
// line (an empty line or "cancel" cancels).
using System;

namespace Rhino.UI
{
  public partial class OpenFileDialog
  {
    public string Filter { get; set; }
    public string Title { get; set; }
    public bool MultiSelect { get; set; }
    public string FileName { get; set; }

    public bool ShowOpenDialog()
    {
      RhinoApp.Write((Title ?? "Open") + (string.IsNullOrEmpty(Filter) ? "" : " (" + Filter + ")") + ": ");
      var line = RhinoApp.ReadInputLine()?.Trim();
      if (string.IsNullOrEmpty(line) || line.Equals("cancel", StringComparison.OrdinalIgnoreCase)) return false;
      FileName = line;
      return true;
    }
  }
}
