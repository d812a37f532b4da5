// Stand-in for RhinoCommon's Rhino.ApplicationSettings.AppearanceSettings: Rhino's interface language (English).
namespace Rhino.ApplicationSettings
{
  public static partial class AppearanceSettings
  {
    /// <summary>The Windows locale id of Rhino's interface language: 1033, English (United States).</summary>
    public static int LanguageIdentifier { get; set; } = 1033;
  }
}
