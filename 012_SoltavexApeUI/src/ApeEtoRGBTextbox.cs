/*
 * Edits one RGB channel, an int property of another object, in a masked box that takes unsigned
 * whole numbers. The box is filled by a one-way binding. On Enter or focus loss, CheckInput reads
 * the text, caps it and writes it back by reflection.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoRGBTextbox : ApeEtoCustomBase<int>
    {
        /// <summary>
        /// Highest channel value; larger entries are cut down to it.
        /// </summary>
        int upperLimit = 255;
        public ApeEtoRGBTextbox(object sourceObject, PropertyInfo property)
        {
            NumericMaskedTextBox<int> newTB = new NumericMaskedTextBox<int>();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;

            newTB.Height = ControlHeight;
            newTB.AllowSign = false;
            newTB.AllowDecimal = false;
            newTB.Bind<int>("Text", sourceObject, property.Name, DualBindingMode.OneWay);

            newTB.KeyDown += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    CheckInput(newTB, sourceObject, property);
                }
            };

            newTB.LostFocus += (o, e) =>
            {
                CheckInput(newTB, sourceObject, property);
            };
            
            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }

        /// <summary>
        /// An empty box stores 0, "300" stores 255 and "120" stores 120. Only the upper bound is
        /// checked here, since the mask already refuses a minus sign.
        /// </summary>
        private void CheckInput(TextBox textbox, object sourceObject, PropertyInfo property)
        {
            int inputValue = 0;
            if (!(textbox.Text is null || textbox.Text.Length <= 0))
            {
                inputValue = Convert.ToInt32(textbox.Text);
            }

            if (inputValue > upperLimit)
            {
                inputValue = Convert.ToInt32(upperLimit);
            }
            property.SetValue(sourceObject, inputValue);
        }
    }
}
