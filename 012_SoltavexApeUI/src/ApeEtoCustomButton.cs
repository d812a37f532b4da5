/*
 * Wraps a styled, 24-pixel-high Button captioned with the given text in a panel padded like the
 * other row cells; the button is reachable only through Content.
 */
using Eto.Drawing;
using Eto.Forms;


namespace Soltavex.Ape.UI;
public class ApeEtoCustomButton : Panel
{

    public ApeEtoCustomButton(string buttonText)
    {
        var btn = new Button {
            Text = buttonText,
            BackgroundColor = EtoUIProperties.ButtonBackgroundColor,
            TextColor = EtoUIProperties.ButtonTextColor,
            Height = 24,
        };

        Padding = new Padding(EtoUIProperties.RowCellHorizontalPadding, EtoUIProperties.MinPadding, 0, EtoUIProperties.MinPadding);
        Content = btn;
        
        
    }
}
