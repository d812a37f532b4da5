// Stand-in for RhinoCommon's Dialogs.ShowEditBox: the title and message are printed and the text is read as a
// typed line (Enter keeps the default text, "cancel" cancels).
using System;

namespace Rhino.UI
{
  public static partial class Dialogs
  {
    public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
    {
      text = defaultText;
      RhinoApp.WriteLine("[" + title + "] " + message);
      RhinoApp.Write("<" + defaultText + ">: ");
      var line = RhinoApp.ReadInputLine();
      if (line == null || line.Trim().Equals("cancel", StringComparison.OrdinalIgnoreCase)) return false;
      if (line.Length > 0) text = line;
      return true;
    }
  }
}
