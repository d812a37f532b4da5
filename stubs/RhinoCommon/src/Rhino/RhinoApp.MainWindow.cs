// Stand-in for RhinoCommon's RhinoApp.MainWindowHandle: Rhino's main window is never shown here, so it has no
// native handle (IntPtr.Zero: WinForms dialogs given it open without an owner).
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static IntPtr MainWindowHandle() => IntPtr.Zero;
  }
}
