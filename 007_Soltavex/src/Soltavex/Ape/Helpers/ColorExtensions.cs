using System;
using System.Text.RegularExpressions;


namespace Soltavex.Ape.Helpers
{

    /// <summary>
    /// Extensions to manage the color types of each framework (Eto, System, Rhino)
    /// </summary>
    internal static class ColorExtensions
    {


        /// <summary>
        /// Each match is a single channel such as R=34; an A= entry does not match, so an alpha
        /// value in the text is ignored.
        /// </summary>
        const string COLOR_MATCH = "[R,G,B]=\\d+";
        internal static System.Drawing.Color ToSystemColor(this Eto.Drawing.Color color)
        {
            // Converting through a packed ARGB int keeps the alpha and all three channels the same
            // in both directions.
            return System.Drawing.Color.FromArgb(color.ToArgb());
        }

        internal static Eto.Drawing.Color ToEtoColor(this System.Drawing.Color color)
        {
            return Eto.Drawing.Color.FromArgb(color.ToArgb());
        }

        /// <summary>
        /// Parses a color from a [R=r, G=g, B=b] string
        /// </summary>
        /// <param name="text">Color string e.g. [A=255, R=34, G=130, B=9]</param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool TryParse(string text, out System.Drawing.Color color)
        {
            color = System.Drawing.Color.Black;
            // The first three matches are read in order as red, green and blue, so the channels
            // must appear as R, G, B; for example "[A=255, R=34, G=130, B=9]" gives (34, 130, 9).
            Match match = Regex.Match(text, COLOR_MATCH);


            if (!match.Success) return false;

            string[] split;

            split = match.Value.Split('=');
            int Red = int.Parse(split[1]);

            // If fewer than three channels are present, NextMatch gives an empty value, Split
            // leaves no second element, and indexing it throws IndexOutOfRangeException rather
            // than returning false.
            match = match.NextMatch();
            split = match.Value.Split('=');
            int Green = int.Parse(split[1]);


            match = match.NextMatch();
            split = match.Value.Split('=');
            int Blue = int.Parse(split[1]);

            // Values above 255 make FromArgb throw instead of returning false.
            color = System.Drawing.Color.FromArgb(Red, Green, Blue);
            return true;
        }
        /// <summary>
        /// Parses an Eto Color from string. Formatted in [R=r, G=g, B=b] or hex
        /// </summary>
        /// <param name="color">String to parse Color from</param>
        /// <returns>Eto.Color</returns>
        internal static Eto.Drawing.Color Parse(string color)
        {
            Match match = Regex.Match(color, COLOR_MATCH);

            if (!match.Success)
            {
                Eto.Drawing.Color unknown;
                // Text without R/G/B entries is handed to Eto's parser, such as hex; if that
                // fails, the default colour is returned without any error.
                Eto.Drawing.Color.TryParse(color, out unknown);
                return unknown;
            }

            string[] split;

            split = match.Value.Split('=');
            int Red = int.Parse(split[1]);

            match = match.NextMatch();
            split = match.Value.Split('=');
            int Green = int.Parse(split[1]);

            match = match.NextMatch();
            split = match.Value.Split('=');

            int Blue = int.Parse(split[1]);

            // Alpha is always set to 255, so the parsed colour is opaque.
            return Eto.Drawing.Color.FromArgb(Red, Green, Blue,255);
        }
    }
}
