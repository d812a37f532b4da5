/*
 * Holds the texts, logo and button for a licensing panel and can arrange them in a table. The
 * constructor copies five strings into properties and builds the button from ButtonText. GetLayout
 * reads those properties to make one expanded label each, then adds the labels and the button to a
 * two-column, six-row table whose columns and first five rows scale.
 */
using System.CodeDom;
using ApeCommon;
using ApeCommon.Adapters;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI.Bricks
{
  public class EtoLicensingBrick
  {
    public System.Drawing.Bitmap PluginLogo { get; set; }
    public string PluginTitle { get; set; }
    public string LicenseType { get; set; }
    public string placeholder1 { get; set; }
    public string placeholder2 { get; set; }
    public string placeholder3 { get; set; }
    public ApeEtoCustomButton Button { get; set; }
    public string ButtonText { get; set; } = "test";

    public EtoLicensingBrick(string plugTitle, string type, string test1, string test2, string test3)
    {
      PluginTitle = plugTitle;
      LicenseType = type;
      placeholder1 = test1;
      placeholder2 = test2;
      placeholder3 = test3;
      // Property initializers run before the constructor body, so the button is created with the
      // text "test". ButtonText is a plain auto-property, so changing it later does not touch the
      // button.
      Button = new ApeEtoCustomButton(ButtonText);
    }

    private Control GetLayout()
    {
      var container = new StackLayout() { Orientation = Orientation.Horizontal, Height = -1, HorizontalContentAlignment = HorizontalAlignment.Stretch };
      var layout = new TableLayout(2, 6) { Width = -1};
      // Both columns scale, so they share spare width equally.
      layout.SetColumnScale(0, true);
      layout.SetColumnScale(1, true);
      
      ApeEtoCustomLabelExpanded pluginTitle = new ApeEtoCustomLabelExpanded(PluginTitle);
      ApeEtoCustomLabelExpanded licenseType = new ApeEtoCustomLabelExpanded(LicenseType);
      ApeEtoCustomLabelExpanded text1 = new ApeEtoCustomLabelExpanded(placeholder1);
      ApeEtoCustomLabelExpanded text2 = new ApeEtoCustomLabelExpanded(placeholder2);
      ApeEtoCustomLabelExpanded text3 = new ApeEtoCustomLabelExpanded(placeholder3);
      layout.Add(pluginTitle, new Point(0,0));
      layout.Add(licenseType, new Point(1,0));
      layout.Add(text1, new Point(2,0));
      layout.Add(text2, new Point(3,0));
      layout.Add(text3, new Point(4,0));
      layout.Add(Button, new Point(4,1));
      
      // Rows 0 to 4 take extra height, while row 5 keeps its natural size.
      layout.SetRowScale(0, true);
      layout.SetRowScale(1, true);
      layout.SetRowScale(2, true);
      layout.SetRowScale(3, true);
      layout.SetRowScale(4, true);
      
      return container;
    }
  }
}
