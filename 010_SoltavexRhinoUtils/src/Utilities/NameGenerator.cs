using Rhino.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.RhinoUtils.Utilities
{
    /// <summary>
    /// Builds sequential labels as Prefix + sequence + Suffix. Each method also reports where the
    /// sequence stopped so that a later call can continue from it.
    /// </summary>
    public static class NameGenerator
    {
        /// <summary>
        /// Add numeric enumerations as suffix to strings and return as list with last proc num
        /// </summary>
        /// <param name="Prefix">Naming prefix</param>
        /// <param name="Suffix">Naming suffix</param>
        /// <param name="StartNumber">Starting number</param>
        /// <param name="DigitNumber">Number of digits for padding zeros onto the front</param>
        /// <param name="Count">Number of names you require</param>
        /// <param name="NumericOutput">Output list of strings</param>
        /// <param name="LastNumber">Last processed number</param>
        public static void GetNumeric(in string Prefix, in string Suffix, in int StartNumber, in int DigitNumber, in int Count, out List<string> NumericOutput, out int LastNumber)
        {
            NumericOutput = new List<string>();
            // With Count zero or negative, the list stays empty and LastNumber equals StartNumber.
            LastNumber = StartNumber;

            if (Count > 0)
            {
                int currentNumber;

                for (int i = 0; i < Count; i++)
                {
                    currentNumber = StartNumber + i;
                    // LastNumber ends as the next unused number, not the last one emitted. For
                    // example, StartNumber 7 and Count 3 give 7, 8 and 9, and LastNumber is 10.
                    LastNumber = currentNumber + 1;
                    string numberPaddedOut = currentNumber.ToString();

                    // Numbers already as long as DigitNumber or longer are left as they are. For
                    // example, DigitNumber 3 turns 7 into "007" but leaves 1234 unchanged.
                    if (numberPaddedOut.Length < DigitNumber)
                    {
                        numberPaddedOut = numberPaddedOut.PadLeft(numberPaddedOut.Length + (DigitNumber - numberPaddedOut.Length), '0');
                    }

                    string name = Prefix + numberPaddedOut + Suffix;
                    NumericOutput.Add(name);
                }
            }
        }
        /// <summary>
        /// Add alphabetical enumerations as string suffix to strings and return as list with last proc string
        /// </summary>
        /// <param name="Prefix">Naming prefix</param>
        /// <param name="Suffix">Naming suffix</param>
        /// <param name="Count">Number of names you require</param>
        /// <param name="CharCount">Length of the alphabetical list of characters</param>
        /// <param name="StartString">Starting string</param>
        /// <param name="StartDefault">Default starting point for alphabetical naming if invalid starting combination is provided</param>
        /// <param name="AlphabeticalOutput">Output list of strings</param>
        /// <param name="ProcLastString">Last processed string</param>
        public static void GetAlphabetical(in string Prefix, in string Suffix, in string StartString, in string StartDefault, in int CharCount, in int Count, out List<string> AlphabeticalOutput, out string ProcLastString)
        {
            // Leading zeros are trimmed before validation, so "007B" is accepted as "B".
            string startString = StartString.ToUpper().TrimStart('0');
            bool hasNum = startString.Any(c => char.IsDigit(c) || (c < 'A' || c > 'Z'));

            // StartDefault is used as given and is not checked against these rules.
            if (startString.Length > 6 || startString.Length == 0)
            {
                startString = StartDefault;
            }
            if (hasNum)
            {
                startString = StartDefault;
            }

            AlphabeticalOutput = new List<string>();

            string lastLabel = "temp";
            // The loop runs Count + 1 times, so the output holds Count + 1 names from the start
            // string through start plus Count.
            for (int i = 0; i < Count + 1; i++)
            {
                char[] characterStr = startString.ToCharArray();
                long num = 0;
                for (int j = 0; j < characterStr.Length; j++)
                {
                    // This reads the start as bijective base 26, with A = 1 and Z = 26. For
                    // example, "AB" becomes 1*26 + 2 = 28.
                    int val = char.ToUpper(characterStr[j]) - 64;
                    num = num * 26 + val;
                }
                // Subtracting 1 makes the value zero-based, so at i = 0 the start string itself is
                // emitted.
                num = num + i - 1;
                string label = Convert.ToString((char)('A' + num % 26));
                // This converts back to bijective base 26. The -1 on each step is what makes "Z"
                // (25 zero-based) move to "AA" at 26, rather than to "BA".
                while (num >= 26)
                {
                    num = (num / 26) - 1;
                    label = Convert.ToString((char)('A' + num % 26)) + label;
                }

                if (label.Length < CharCount)
                {
                    // Left-padding uses 'A'. For example, "C" with CharCount 3 becomes "AAC".
                    label = label.PadLeft(label.Length + (CharCount - label.Length), 'A');
                }
                string name = Prefix + label + Suffix;
                AlphabeticalOutput.Add(name);
                lastLabel = label;
            }
            // ProcLastString is the last generated label without the prefix or suffix.
            ProcLastString = lastLabel;
        }

        /// <summary>
        /// Add alphanumeric enumerations as string suffix to strings and return as list with last proc string
        /// </summary>
        /// <param name="Prefix">Naming prefix</param>
        /// <param name="Suffix">Naming suffix</param>
        /// <param name="StartString">Starting string</param>
        /// <param name="StartDefault">Default starting point for alphabetical naming if invalid starting combination is provided</param>
        /// <param name="CharCount">Length of the alphabetical list of characters</param>
        /// <param name="Count">Number of names you require</param>
        /// <param name="AlphaNumericOutput">Output list of alphanumeric names</param>
        /// <param name="ProcLastStringNumeric">Last processed alphanumeric string</param>
        public static void GetAlphaNumerical(in string Prefix, in string Suffix, in string StartString, in string StartDefault, in int CharCount, in int Count, out List<string> AlphaNumericOutput, out string ProcLastStringNumeric)
        {
            // This ordering puts letters before digits, so "Z" is followed by "0", and "9" is
            // followed by "AA".
            List<string> characters = new List<string>() { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            int ALPHABET_CHARACTERS_NUM = characters.Count;

            // Leading zeros are not trimmed here, because '0' is a valid symbol in this alphabet.
            string startString = StartString.ToUpper();
            if (startString.Length > 6 || startString.Length == 0)
            {
                startString = StartDefault;
            }
            if (startString.Any(c => (c < '0' || c > '9') && (c < 'A' || c > 'Z')))
            {
                startString = StartDefault;
            }

            AlphaNumericOutput = new List<string>();

            string lastLabel = "temp";
            // As in GetAlphabetical, Count + 1 names are produced, starting with the start string
            // itself.
            for (int i = 0; i < Count + 1; i++)
            {
                char[] characterStr = startString.ToCharArray();
                long num = 0;
                for (int j = 0; j < characterStr.Length; j++)
                {
                    // Each symbol's value is its index plus 1, in bijective base 36. For example,
                    // "A" is 1 and "0" is 27.
                    int val = characters.IndexOf(characterStr[j].ToString()) + 1;
                    num = num * ALPHABET_CHARACTERS_NUM + val;
                }
                num = num + i - 1;
                string label = characters[0];
                // If StartDefault is empty as well, num is -1 at i = 0. The negative index throws, so
                // "A" is kept.
                try
                {
                    label = characters[(int)(num % ALPHABET_CHARACTERS_NUM)];
                }
                catch (ArgumentOutOfRangeException)
                {
                    // keep the first character
                }
                while (num >= ALPHABET_CHARACTERS_NUM)
                {
                    num = (num / ALPHABET_CHARACTERS_NUM) - 1;
                    label = characters[(int)(num % ALPHABET_CHARACTERS_NUM)] + label;
                }

                // Left-padding uses 'A'. For example, "5" with CharCount 2 becomes "A5".
                if (label.Length < CharCount)
                {
                    label = label.PadLeft(label.Length + (CharCount - label.Length), 'A');
                }
                string name = Prefix + label + Suffix;
                AlphaNumericOutput.Add(name);
                lastLabel = label;
            }
            // ProcLastStringNumeric is the last generated label without the prefix or suffix.
            ProcLastStringNumeric = lastLabel;
        }
    }
}
