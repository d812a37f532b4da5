// Stand-in for RhinoCommon's AppearanceSettings.FrameBackgroundColor: the colour of Rhino's window frames, a light grey.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
  public static partial class AppearanceSettings
  {
    public static Color FrameBackgroundColor { get; set; } = Color.FromArgb(240, 240, 240);
  }
}
