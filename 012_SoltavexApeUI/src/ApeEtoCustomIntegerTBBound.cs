/*
 * Shows an integer property of another object, picked by reflection, in a masked box that takes
 * only unsigned whole numbers. The one-way binding copies the property into the box; nothing here
 * writes edits back.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoCustomIntegerTBBound : ApeEtoCustomBase<int>
    {
        public ApeEtoCustomIntegerTBBound(object sourceObject, PropertyInfo property)
        {
            NumericMaskedTextBox<int> newTB = new NumericMaskedTextBox<int>();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;
            newTB.Height = ControlHeight;
            newTB.AllowSign = false;
            newTB.AllowDecimal = false;
            newTB.Bind<int>("Text", sourceObject, property.Name, DualBindingMode.OneWay);

            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }
    }
}
