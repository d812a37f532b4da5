// Stand-in for RhinoCommon's Rhino.UI.Dialogs message boxes: the message is printed; when it asks a question,
// the answer is read as a typed line (ok, cancel, yes, no, abort, retry, ignore; Enter takes the first button).
using System;
using System.Linq;

namespace Rhino.UI
{
  public enum ShowMessageButton { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
  public enum ShowMessageIcon { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }
  public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }
  [Flags] public enum ShowMessageDefaultButton { Button1 = 0, Button2 = 0x100, Button3 = 0x200 }
  [Flags] public enum ShowMessageOptions { None = 0 }

  public static partial class Dialogs
  {
    public static ShowMessageResult ShowMessage(string message, string title) => ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.None);
    /// <summary>
    /// The parent is ignored here, since nothing appears on screen, and so is the icon in the
    /// overload below; in Rhino the parent owns the modal dialog and the icon is shown in it.
    /// </summary>
    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon) => ShowMessage(message, title, buttons, icon);
    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine("[" + title + "] " + message);
      ShowMessageResult[] answers;
      switch (buttons)
      {
        case ShowMessageButton.OKCancel: answers = new[] { ShowMessageResult.OK, ShowMessageResult.Cancel }; break;
        case ShowMessageButton.AbortRetryIgnore: answers = new[] { ShowMessageResult.Abort, ShowMessageResult.Retry, ShowMessageResult.Ignore }; break;
        case ShowMessageButton.YesNoCancel: answers = new[] { ShowMessageResult.Yes, ShowMessageResult.No, ShowMessageResult.Cancel }; break;
        case ShowMessageButton.YesNo: answers = new[] { ShowMessageResult.Yes, ShowMessageResult.No }; break;
        case ShowMessageButton.RetryCancel: answers = new[] { ShowMessageResult.Retry, ShowMessageResult.Cancel }; break;
        default: return ShowMessageResult.OK;
      }
      while (true)
      {
        RhinoApp.Write("( " + string.Join(" ", answers) + " ): ");
        var line = RhinoApp.ReadInputLine();
        if (line == null) return answers.Contains(ShowMessageResult.Cancel) ? ShowMessageResult.Cancel : answers.Last();
        line = line.Trim();
        if (line.Length == 0) return answers[0];
        foreach (var a in answers) if (a.ToString().Equals(line, StringComparison.OrdinalIgnoreCase)) return a;
      }
    }
  }
}
