/*
 * Text box for a coordinate string of three comma-separated numbers, checked against a pattern
 * when F3 is pressed or focus leaves. Valid text turns black and is stored, either in the
 * inherited Value or, in the second constructor, in a named property of a source object through
 * reflection. Invalid text turns red and is not stored. The displayed text follows the stored
 * value one way only, so typing stores nothing until a check passes.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.RegularExpressions;
using Eto.Drawing;
using Eto.Forms;

#endregion

namespace Soltavex.Ape.UI;

public class EtoCoordinateTextbox : ApeEtoCustomBase<string>
{
    
    /// <summary>
    /// Accepts three parts split by commas, each an optional sign followed by digits with an
    /// optional point, with at most one space on either side of each comma. For example, "1.5 , -2
    /// , 3" matches, but "1.5  , -2 , 3" with two spaces does not.
    /// </summary>
    private static string pattern = @"^(-?|\+?)(\d*\.?\d*\s?,\s?)(-?|\+?)(\d*\.?\d*\s?,\s?)(-?|\+?)(\d*\.?\d*\s*)$";

    private Regex checkCoordinate { get; } = new Regex(pattern);

    public EtoCoordinateTextbox(string inputText)
    {

        Value = inputText;

        var tbNewColumn = new TextBox {
            Text = inputText,
            BackgroundColor = EtoUIProperties.TBBackgroundColor,
            TextColor = EtoUIProperties.TBTextColor,
            Height = ControlHeight,
        };

        tbNewColumn.Bind<string>("Text", this, "Value", DualBindingMode.OneWay);

        tbNewColumn.KeyDown += (o, e) => {
            switch ( e.Key )
            {
                case Keys.F3:
                    // F3 ignores blank or whitespace-only text, while losing focus checks it
                    // anyway; empty text fails the pattern, so on focus loss it turns red.
                    if ( tbNewColumn.Text.Length > 0 && tbNewColumn.Text.Trim().Length > 0 )
                    {
                        if ( !checkCoordinate.IsMatch(tbNewColumn.Text) )
                        {
                            tbNewColumn.TextColor = Color.FromArgb(255, 0, 0, 255);
                        }
                        else
                        {
                            tbNewColumn.TextColor =  Color.FromArgb(0, 0, 0, 255);
                            Value                 = tbNewColumn.Text;
                        }
                    }

                    break;
            }
        };

        tbNewColumn.LostFocus += (o, e) => {
            if ( !checkCoordinate.IsMatch(tbNewColumn.Text) )
            {
                tbNewColumn.TextColor =  Color.FromArgb(255, 0, 0, 255);
            }
            else
            {
                tbNewColumn.TextColor =  Color.FromArgb(0, 0, 0, 255);
                Value                 = tbNewColumn.Text;
            }
        };

        Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
        Content = tbNewColumn;
    }

    /// <summary>
    /// The property must be a writable string property of sourceObject, since SetValue is passed
    /// the raw text.
    /// </summary>
    public EtoCoordinateTextbox( object sourceObject, PropertyInfo property)
    {

        var tbNewColumn = new TextBox {
            BackgroundColor = EtoUIProperties.TBBackgroundColor,
            TextColor = EtoUIProperties.TBTextColor,
            Height = ControlHeight,

        };

        // One-way here too: the box shows the property's value, and writes go only through the
        // SetValue calls below.
        tbNewColumn.Bind<string>("Text", sourceObject, property.Name, DualBindingMode.OneWay);

        tbNewColumn.KeyDown += (o, e) => {
            switch ( e.Key )
            {
                case Keys.F3:
                    if ( tbNewColumn.Text.Length > 0 && tbNewColumn.Text.Trim().Length > 0 )
                    {
                        if ( !checkCoordinate.IsMatch(tbNewColumn.Text) )
                        {
                            tbNewColumn.TextColor = Color.FromArgb(255, 0, 0, 255);
                        }
                        else
                        {
                            tbNewColumn.TextColor =  Color.FromArgb(0, 0, 0, 255);
                            property.SetValue(sourceObject, tbNewColumn.Text);
                        }
                    }

                    break;
            }
        };

        tbNewColumn.LostFocus += (o, e) => {
            if ( !checkCoordinate.IsMatch(tbNewColumn.Text) )
            {
                tbNewColumn.TextColor =  Color.FromArgb(255, 0, 0, 255);
            }
            else
            {
                tbNewColumn.TextColor =  Color.FromArgb(0, 0, 0, 255);
                property.SetValue(sourceObject, tbNewColumn.Text);
            }
        };

        // This is consistent across all elements.
        Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
        Content = tbNewColumn;
    }
}
