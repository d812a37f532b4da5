/*
 * Numeric text box for a double, bound two-way to the inherited Value, so edits update Value and
 * Value changes redraw the box. allowSign decides whether negative entry is accepted.
 */
#region

using Eto.Drawing;
using Eto.Forms;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Soltavex.Ape.UI;
public class ApeEtoCustomNumericTBDouble : ApeEtoCustomBase<double>
{
    public ApeEtoCustomNumericTBDouble(double value, bool allowSign)
    {

        // Set before binding so the box shows the initial number.
        Value = value;

        var allowSingNumber = allowSign;

        var numTb = new NumericMaskedTextBox<double> { AllowSign = allowSingNumber,
            BackgroundColor = EtoUIProperties.TBBackgroundColor,
            TextColor = EtoUIProperties.TBTextColor,
            Height = ControlHeight,

        };

        numTb.Bind(c => c.Value, this, c => c.Value);

        Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
        Content = numTb;

    }
}
