// Stand-in for RhinoCommon's RhinoApp.SetFocusToMainWindow(): there is no window to focus; it reports success.
namespace Rhino
{
  public static partial class RhinoApp
  {
    public static bool SetFocusToMainWindow() => true;
  }
}
