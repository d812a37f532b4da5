/*
 * Reads a Color back from text that holds R=, G= and B= number fields, such as the text
 * Color.ToString gives for an unnamed color.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;

namespace ApeCommon.MetaData
{
    internal static class ParsingHelper
    {
        private const string COLOR_MATCH = "[R,G,B]=\\d+";

        /// <summary>
        /// Takes the first three matches in order as red, green and blue, e.g. "Color [A=255, R=10,
        /// G=20, B=30]" gives (10, 20, 30) with full alpha. Text with no match returns false and
        /// black.
        /// </summary>
        public static bool TryParse(string text, out Color color)
        {
            color = Color.Black;
            Match matched = Regex.Match(text, COLOR_MATCH);
            if (!matched.Success)
            {
                return false;
            }

            int r = int.Parse(matched.Value.Split('=')[1]);
            matched = matched.NextMatch();
            int g = int.Parse(matched.Value.Split('=')[1]);
            matched = matched.NextMatch();
            int b = int.Parse(matched.Value.Split('=')[1]);

            color = Color.FromArgb(r, g, b);
            return true;
        }
    }
}
