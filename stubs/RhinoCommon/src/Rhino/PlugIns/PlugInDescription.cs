// Stand-in for RhinoCommon's Rhino.PlugIns.PlugInDescriptionAttribute and DescriptionType (assembly attributes).
namespace Rhino.PlugIns
{
  /// <summary>The kinds of plug-in description an assembly can carry.</summary>
  public enum DescriptionType { Address = 0, Country = 1, Email = 2, Phone = 3, Fax = 4, Organization = 5, UpdateUrl = 6, WebSite = 7, Icon = 8 }

  /// <summary>A plug-in description (address, e-mail, web site...) shown in Rhino's plug-in list.</summary>
  [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed partial class PlugInDescriptionAttribute : System.Attribute
  {
    public PlugInDescriptionAttribute(DescriptionType descriptionType, string value) { DescriptionType = descriptionType; Value = value; }
    public DescriptionType DescriptionType { get; }
    public string Value { get; }
  }
}
