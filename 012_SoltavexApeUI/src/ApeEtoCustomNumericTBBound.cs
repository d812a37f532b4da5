/*
 * Edits a double property of another object through a masked text box that takes unsigned
 * decimals. The one-way binding fills the box from the property. When Enter is pressed or focus
 * leaves the box, the typed text is converted and written back by reflection.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoCustomNumericTBBound : ApeEtoCustomBase<double>
    {
        public ApeEtoCustomNumericTBBound(object sourceObject, PropertyInfo property)
        {
            NumericMaskedTextBox<double> newTB = new NumericMaskedTextBox<double>();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;
            newTB.Height = ControlHeight;
            newTB.AllowSign = false;
            newTB.AllowDecimal = true;

            newTB.Bind<double>("Text", sourceObject, property.Name, DualBindingMode.OneWay);
            newTB.KeyDown += (o, e) =>
            {
                try
                {
                    if (e.Key == Keys.Enter)
                        property.SetValue(sourceObject, Convert.ToDouble(newTB.Text));
                }
                catch
                {
                    // not a number
                }
            };

            newTB.LostFocus += (o, e) =>
            {
                try
                {
                    property.SetValue(sourceObject, Convert.ToDouble(newTB.Text));
                }
                catch
                {
                    // not a number
                }
            };

            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }
    }
}
