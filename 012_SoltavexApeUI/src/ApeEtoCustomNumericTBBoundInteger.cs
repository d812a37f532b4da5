using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Same as the double box but writes an Int32 property; decimals and signs are refused at
    /// input.
    /// </summary>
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
                // Unlike the double box, nothing catches here: an empty text makes Convert.ToInt32
                // throw out of the key handler.
                if (e.Key == Keys.Enter)
                {
                    property.SetValue(sourceObject, Convert.ToInt32(newTB.Text));
                }
            };

            newTB.LostFocus += (o, e) =>
            {
                // Also throws on an empty box when focus leaves.
                property.SetValue(sourceObject, Convert.ToInt32(newTB.Text));
            };

            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }
    }
}
