/*
 * Editable text box bound two-way to the inherited string Value, so typing updates Value and
 * raises its PropertyChanged, and assigning Value updates the text.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI;
public class ApeEtoCustomTextBoxHeader : ApeEtoCustomBase<string>
{
    public ApeEtoCustomTextBoxHeader(string text)
    {
        
        // Text and Value start equal, so the binding has nothing to correct at creation.
        Value = text;

        var newTb = new TextBox {
            Text = text,
            BackgroundColor = EtoUIProperties.TBBackgroundColor,
            TextColor = EtoUIProperties.TBTextColor,
            Height = ControlHeight,
        };
        newTb.Bind(c => c.Text, this, c => c.Value);
        newTb.KeyDown += (o, e) => {
            switch ( e.Key )
            {
                case Keys.F3:
                    break;
            }
        };
        Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
        Content = newTb;

    }
}
