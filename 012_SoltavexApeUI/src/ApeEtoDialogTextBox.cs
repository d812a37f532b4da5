/*
 * Text box for dialogs that copies its text into Value when Enter is pressed or focus leaves the
 * box. One constructor copies any text. The other copies only text matching a given regular
 * expression and colors accepted text green. Both show optional placeholder text and register a
 * style with a light background, the dialog font and the color held in textColor.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Text.RegularExpressions;

namespace Soltavex.Ape.UI
{
    public class ApeEtoDialogTextBox : ApeEtoCustomBase<string>
    {
        /// <summary>
        /// Default text color, used by the style and restored after a rejected entry.
        /// </summary>
        Color textColor = EtoUIProperties.DialogTextBoxText;

        /// <summary>
        /// Binds string value to Component.Value.
        /// </summary>
        public ApeEtoDialogTextBox(string text = null)
        {
            TextBox newTB = new TextBox();

            if (text != null)
                newTB.PlaceholderText = text;

            newTB.Height = 24;
            
            newTB.KeyDown += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                    Value = newTB.Text;
            };

            newTB.LostFocus += (o, e) =>
            {
                Value = newTB.Text;
            };

            Padding = new Padding(8, 2, 8, 2);
            Styles.Add<TextBox>(null, textBox =>
            {
                textBox.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                textBox.TextColor = textColor;
                textBox.Font = EtoUIProperties.EtoDialogRegularFont;
            });

            Content = newTB;
        }

        public ApeEtoDialogTextBox(string regex, string text = null)
        {
            TextBox newTB = new TextBox();

            if (text != null)
                newTB.PlaceholderText = text;

            newTB.Height = 24;

            newTB.KeyDown += (o, e) =>
            {
                if (e.Key == Keys.Enter)
                {
                    // Regex.IsMatch finds a match anywhere in the text unless the pattern is
                    // anchored with ^ and $. With "^\d+$", "42" is stored and turns green, while
                    // "4a" leaves Value at its last accepted text.
                    if (Regex.IsMatch(newTB.Text, regex))
                    {
                        Value = newTB.Text;
                        newTB.TextColor = Colors.Green;
                    }
                    else
                    {
                        // Rejected text keeps Value unchanged; only the color signals it.
                        newTB.TextColor = textColor;
                    }
                }
            };

            newTB.LostFocus += (o, e) =>
            {
                if (Regex.IsMatch(newTB.Text, regex))
                {
                    Value = newTB.Text;
                    newTB.TextColor = Colors.Green;
                }
                else
                {
                    newTB.TextColor = textColor;
                }
            };


            Padding = new Padding(8, 2, 8, 2);
            Styles.Add<TextBox>(null, textBox =>
            {
                textBox.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                textBox.TextColor = textColor;
                textBox.Font = EtoUIProperties.EtoDialogRegularFont;
            });

            Content = newTB;
        }
    }
}
