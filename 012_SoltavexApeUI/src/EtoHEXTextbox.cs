/*
 * Edits a hex color string property of another object in a text box filled by a one-way binding.
 * On Enter or focus loss, CheckInput tests the text and writes it back by reflection only when it
 * matches.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Soltavex.Ape.UI
{
    public class EtoHEXTextbox : ApeEtoCustomBase<string>
    {
        /// <summary>
        /// Optional leading #, then exactly six or three hex digits: "#1a2B3c" and "abc" pass,
        /// "#12345" fails.
        /// </summary>
        string HexColorCheckString = @"^(#)?([a-fA-F0-9]{6}|[a-fA-F0-9]{3})$";
        public EtoHEXTextbox(object sourceObject, PropertyInfo property)
        {
            TextBox newTB = new TextBox();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;

            newTB.Height = ControlHeight;
            newTB.Bind<string>("Text", sourceObject, property.Name, DualBindingMode.OneWay);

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

        private void CheckInput(TextBox textbox, object sourceObject, PropertyInfo property)
        {
            if (Regex.IsMatch(textbox.Text, HexColorCheckString))
            {
                property.SetValue(sourceObject, textbox.Text);
                textbox.TextColor = EtoUIProperties.TBTextColor;
            }
            else
            {
                // Rejected text turns red and the property keeps its old value; a later accepted
                // entry restores the normal color.
                textbox.TextColor = Colors.Red;
            }
        }
    }
}
