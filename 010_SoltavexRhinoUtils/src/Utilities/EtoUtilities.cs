/*
 * Holds event handlers for Eto text boxes that validate input using settings stored as a tuple in
 * each box's Tag. The integer handler falls back to a default on text it cannot parse and caps
 * values at a maximum. The two text handlers restore a cached value when a character outside the
 * allowed set appears.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using System;
using System.Linq;

namespace Soltavex.RhinoUtils.Utilities
{
    public static class EtoUtilities
    {
        // Int Validator
        public static void EtoNumericValidator(object sender, EventArgs e)
        {
            NumericMaskedTextBox<int> maskedTxtBox = (NumericMaskedTextBox<int>)sender;
            string input = maskedTxtBox.Text;
            // The Tag holds the message, the fallback value and the upper limit.
            Tuple<string, int, int> tuple = (Tuple<string, int, int>)maskedTxtBox.Tag;
            int output = tuple.Item2;

            try
            {
                // FormatException and OverflowException (input beyond the int range) are caught
                // and reported the same way.
                output = Convert.ToInt32(input);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // These error colors last only while the dialog is open; the finally block resets
                // them right after.
                maskedTxtBox.TextColor = Colors.White;
                maskedTxtBox.BackgroundColor = Colors.DarkRed;
                Dialogs.ShowMessage(tuple.Item1, "Incorrect Input");
            }
            finally
            {
                // Runs on both success and failure, writing back the parsed number or the
                // fallback; for example, a tag of (msg, 5, 100) turns "abc" into 5.
                maskedTxtBox.Text = output.ToString();
                maskedTxtBox.TextColor = Colors.Black;
                maskedTxtBox.BackgroundColor = Colors.Transparent;
            }

            // Only an upper bound is enforced: "250" with a limit of 100 becomes 100, and the
            // message goes to the command line.
            if (output > tuple.Item3)
            {
                output = tuple.Item3;
                maskedTxtBox.Text = output.ToString();
                RhinoApp.WriteLine(tuple.Item1);
            }
        }

        // Alphanumerical Validator
        public static void EtoAlphanumericalValidator(object sender, EventArgs e)
        {
            MaskedTextBox maskedTextBox = (MaskedTextBox)sender;
            // The Tag holds the cached text, the message and the maximum length, and the length is
            // reapplied on each call.
            Tuple<string, string, int> tagData = (Tuple<string, string, int>)maskedTextBox.Tag;
            string textInputCache = tagData.Item1;
            string input = maskedTextBox.Text;
            maskedTextBox.MaxLength = tagData.Item3;
            // Upper-casing is only for the check; valid input is left as typed.
            string output = input.ToUpper();
            int stringLength = input.Length;
            if (output.Any(c => !(c >= '0' && c <= '9')
                                     && !(c >= 'A' && c <= 'Z')))
            {
                RhinoApp.WriteLine(tagData.Item2);
                output = textInputCache;
                while (output.Length < stringLength) output = output.PadLeft(output.Length + (stringLength - output.Length), '0');
                maskedTextBox.Text = output;
            }
        }

        // Alphabetical Validator
        public static void EtoAlphabeticValidator(object sender, EventArgs e)
        {
            MaskedTextBox maskedTextBox = (MaskedTextBox)sender;
            Tuple<string, string, int> tagData = (Tuple<string, string, int>)maskedTextBox.Tag;
            string textInputCache = tagData.Item1;
            string input = maskedTextBox.Text;
            maskedTextBox.MaxLength = tagData.Item3;
            string output = input.ToUpper();
            // Any character other than A to Z after upper-casing rejects the input, and the cache
            // is restored without padding.
            if (output.Any(c => char.IsDigit(c) || (c < 'A' || c > 'Z')))
            {
                RhinoApp.WriteLine(tagData.Item2);
                maskedTextBox.Text = textInputCache;
            }
        }
    }
}
