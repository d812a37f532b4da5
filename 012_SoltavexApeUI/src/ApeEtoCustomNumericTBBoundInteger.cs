/*
 * Edits an int property of another object through a masked text box that refuses signs and decimal
 * points. The box itself is typed as double, yet its text is bound one-way as an int and parsed
 * with int.TryParse. Typing "12" and pressing Enter or leaving the box stores 12 in the property
 * by reflection.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoCustomNumericTBBoundInteger : ApeEtoCustomBase<int>
    {
        public ApeEtoCustomNumericTBBoundInteger(object sourceObject, PropertyInfo property)
        {
            NumericMaskedTextBox<double> newTB = new NumericMaskedTextBox<double>();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;
            newTB.Height = ControlHeight;
            newTB.AllowSign = false;
            newTB.AllowDecimal = false;

            newTB.Bind<int>("Text", sourceObject, property.Name, DualBindingMode.OneWay);
            newTB.KeyDown += (o, e) =>
            {
                // Text that does not parse as an integer, such as an empty box, is not written.
                if (e.Key == Keys.Enter && int.TryParse(newTB.Text, out int value))
                {
                    // SetValue receives a boxed int, so the target property must be of type int.
                    property.SetValue(sourceObject, value);
                }
            };

            newTB.LostFocus += (o, e) =>
            {
                // Same when focus leaves: an empty box is not written.
                if (int.TryParse(newTB.Text, out int value))
                    property.SetValue(sourceObject, value);
            };

            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }
    }
}
