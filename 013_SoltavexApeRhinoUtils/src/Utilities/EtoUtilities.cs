using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.UI;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
  public static class EtoUtilities
  {
    /// <summary>
    /// Validates if the input of the NumericMaskedTextBox that uses Integer as its base type is an integer.
    /// If not show message with Input error, set text to last correct value.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public static void EtoNumericValidator(object sender, EventArgs e)
    {
      // Check if Number is larger than the maximum vaue admisible
      var textBox = (NumericMaskedTextBox<int>)sender;
      var text = textBox.Text;
      // Tag must be a Tuple of message, last valid value and maximum. Any other Tag makes the cast
      // throw.
      var tag = (Tuple<string, int, int>)textBox.Tag;
      var lastCorrectValue = tag.Item2;
      try
      {
        lastCorrectValue = Convert.ToInt32(text);
      }
      catch (OverflowException)
      {
        lastCorrectValue = text.TrimStart().StartsWith("-") ? int.MinValue : int.MaxValue;
      }
      catch (FormatException)
      {
        textBox.TextColor = Eto.Drawing.Colors.White;
        textBox.BackgroundColor = Eto.Drawing.Colors.DarkRed;
        Dialogs.ShowMessage(tag.Item1, "Incorrect Input");
      }
      finally
      {
        // finally runs in both cases, so the error colours are reset at once. The text is
        // rewritten with either the parsed value or the previous valid one.
        textBox.Text = lastCorrectValue.ToString();
        textBox.TextColor = Eto.Drawing.Colors.Black;
        textBox.BackgroundColor = Eto.Drawing.Colors.Transparent;
      }

      // Only an upper limit is enforced. Values above Item3 are clamped to it and the message is
      // written to the command line.
      if (lastCorrectValue > tag.Item3)
      {
        lastCorrectValue = tag.Item3;
        textBox.Text = lastCorrectValue.ToString();
        RhinoApp.WriteLine(tag.Item1);
      }
    }

    /// <summary>
    /// Validates if the input of the MaskedTextBox is alphanumeric.
    /// If not show message with Input error, set text to last correct value.
    /// Also, this function limits the input to the maximum amount of characters.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public static void EtoAlphanumericalValidator(object sender, EventArgs e)
    {
      var textBox = (MaskedTextBox)sender;
      // Tag must be a Tuple of last valid text, message and character limit.
      var tag = (Tuple<string, string, int>)textBox.Tag;
      var lastCorrectValue = tag.Item1;
      var text = textBox.Text;

      // Limit text to charaterLimit
      textBox.MaxLength = tag.Item3;

      // 1. Get upper case of the input
      var textUpper = text.ToUpper();
      var numberCharacters = text.Length;

      // 2. Remove wrong inputs, adhere to ASCII code 48-57  and 65-90
      // ASCII: 48-57 (Numbers) // 65-90 (Uppercase)
      if (textUpper.Any(c => !(c >= 48 && c <= 57) && !(c >= 65 && c <= 90)))
      {
        RhinoApp.WriteLine(tag.Item2);
        textUpper = lastCorrectValue;
        // The restored text is padded on the left with '0' to the length of the rejected input.
        // For example, "AB" after a rejected 4-character entry becomes "00AB".
        while (textUpper.Length < numberCharacters)
        {
          textUpper = textUpper.PadLeft(textUpper.Length + (numberCharacters - textUpper.Length), '0');
        }
        textBox.Text = textUpper;
      }
    }

    /// <summary>
    /// Validates if the input is aphabetic (NOT numeric and NOT special characters)
    /// If not show message with Input error, set text to last correct value.
    /// Also, this function limits the input to the maximum amount of characters.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public static void EtoAlphabeticValidator(object sender, EventArgs e)
    {
      var textBox = (MaskedTextBox)sender;
      var tag = (Tuple<string, string, int>)textBox.Tag;
      var lastCorrectValue = tag.Item1;
      var text = textBox.Text;

      // Limit text to charaterLimit
      textBox.MaxLength = tag.Item3;

      // 1. Get upper case of the input
      var textUpper = text.ToUpper();
      var numberCharacters = text.Length;
      
      // 2. Remove wrong inputs, adhere to ASCII code 65-90
      // ASCII: 65-90 (Uppercase)
      if (textUpper.Any(c => char.IsDigit(c) || !(c >= 65 && c <= 90) ))
      {
        RhinoApp.WriteLine(tag.Item2);
        textUpper = lastCorrectValue;
        while (textUpper.Length < numberCharacters)
        {
          textUpper = textUpper.PadLeft(textUpper.Length + (numberCharacters - textUpper.Length), '0');
        }
        textBox.Text = lastCorrectValue;
      }
    }
  }
}
