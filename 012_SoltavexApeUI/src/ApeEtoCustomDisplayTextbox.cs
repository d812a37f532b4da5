/*
 * Shows a source object's string property, bound by property name, in a disabled, styled text box,
 * so the row displays the value but the user cannot edit it.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI;
public class ApeEtoCustomDisplayTextBox : ApeEtoCustomBase<string>
{
    public ApeEtoCustomDisplayTextBox( object bindingSource, string sourceName)
    {
        var tb = new TextBox {
            BackgroundColor = EtoUIProperties.TBBackgroundColor,
            TextColor = EtoUIProperties.TBTextColor,
            Height = ControlHeight,
        };

        // Binding here is specific to an Rhino object
        tb.Bind<string>("Text", bindingSource, sourceName);
        
        tb.Enabled = false;

        Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
        Content = tb;

    }
}
