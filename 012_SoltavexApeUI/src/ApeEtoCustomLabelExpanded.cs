/*
 * Shows fixed caption text in a panel with extra top padding, as used beside input rows; the
 * constructor leaves Value unset.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI;
public class ApeEtoCustomLabelExpanded : ApeEtoCustomBase<string>
{
    public ApeEtoCustomLabelExpanded(string text)
    {

        var newLabel = new Label {
            Text = text,
            Height = ControlHeight,
            TextColor = EtoUIProperties.LabelTextColor,
        };

        Padding = new Padding(HorizontalPadding, TopPadding, 0, MinPadding);
        Content = newLabel;
    }
}
