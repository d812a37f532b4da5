/*
 * Builds sequences of labels of the form prefix + counter + suffix. GetNumeric counts in decimal
 * with zero padding. GetAlphabetical and GetAlphaNumerical read a start string as a bijective
 * number, using letters only or A to Z followed by 0 to 9, and write each following value back in
 * the same alphabet, padded on the left with A. Each method also reports a counter value a caller
 * can use to continue the series.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class NameGenerator
    {

        //PREFIX SUFFIX START DIGITNUMBER COUNT
        public static void GetNumeric(in string Prefix, in string Suffix, in int StartNumber, in int DigitNumber, in int Count, out List<string> NumericOutput, out int LastNumber)
        {
            int trackingnumb;

            NumericOutput = new List<string>();
            LastNumber = 0;

            // Produces exactly Count names: prefix "P", start 7, three digits and Count 2 give
            // P007 and P008. A Count of zero or less yields an empty list and LastNumber 0.
            for (var i = 0; i < Count; i++)
            {
                trackingnumb = StartNumber + i;
                // Ends as StartNumber + Count, the first number not used, which is 9 in the
                // example above.
                LastNumber = trackingnumb + 1;

                string numpad = trackingnumb.ToString();



                // Padding only lengthens, so a number already DigitNumber long or longer is kept
                // whole.
                if (numpad.Length < DigitNumber)
                {
                    //pad left
                    numpad = numpad.PadLeft(numpad.Length + (DigitNumber - numpad.Length), '0');
                }

                var output = Prefix + numpad + Suffix;

                NumericOutput.Add(output);
            }

        }

        //PREFIX SUFFIX START NUMBER CHARSNUMBER COUNT
        public static void GetAlphabetical(in string Prefix, in string Suffix, in string StartString, in string StartDefault, in int CharCount, in int Count, out List<string> AlphabeticalOutput, out string ProcLastString)
        {

            string Start = StartString.ToUpper();

            // Leading zeros are dropped before validation, so "0" alone becomes empty and falls
            // back.
            Start = Start.TrimStart('0');

            // Only A to Z are accepted, and an empty start or more than six letters falls back to
            // StartDefault; StartDefault itself is not checked.
            bool hasInvalidCharacter = Start.Any(c => (Char.IsDigit(c) || (c < 'A' || c > 'Z')));
            if (Start.Length > 6 || Start.Length == 0)
            {
                Start = StartDefault;
            }

            if (hasInvalidCharacter)
            {
                Start = StartDefault;
            }

            AlphabeticalOutput = new List<string>();

            var lastKnownGoodString = "temp";

            // Runs Count + 1 times, so Count 2 gives three names; a negative Count leaves the list
            // empty and the last string "temp".
            for (int i = 0; i < Count + 1; i++)
            {
                char[] chars = Start.ToCharArray();

                long number = 0;
                for (int j = 0; j < chars.Length; j++)
                {
                    int digit = Char.ToUpper(chars[j]) - 64;
                    number = number*26 + digit;
                }

                // With A as 1 and Z as 26, the value minus one is a zero-based index, and i steps
                // forward from it. Start "Y" with Count 2 gives indices 24, 25 and 26, written as
                // Y, Z and AA.
                number += i - 1;

                var outstr = Convert.ToString((char)(65 + (number%26)));
                while (number >= 26)
                {
                    // Moves one letter left: index 26 writes A, then 26/26 − 1 = 0 writes another
                    // A, giving AA.
                    number = (number/26) - 1;

                    outstr = Convert.ToString((char)(65 + (number%26))) + outstr;
                }

                // Pads with A, so CharCount 3 turns Y into AAY.
                if (outstr.Length < CharCount)
                {
                    //pad outstr left
                    outstr = outstr.PadLeft(outstr.Length + (CharCount - outstr.Length), 'A');
                }

                var output = Prefix + outstr + Suffix;
                AlphabeticalOutput.Add(output);

                lastKnownGoodString = outstr;
            }

            ProcLastString = lastKnownGoodString;
        }

        //PREFIX SUFFIX START NUMBER CHARSNUMBER COUNT
        public static void GetAlphaNumerical(in string Prefix, in string Suffix, in string StartString, in string StartDefault, in int CharCount, in int Count, out List<string> AlphaNumericOutput, out string ProcLastStringNumeric)
        {

            // Each symbol's position plus one is its digit value, so Z is 26, 0 is 27 and 9 is 36.
            // Leading zeros are kept here and count as digits.
            List<string> charList = new List<string> { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            int baseVal = charList.Count;
            string Start = StartString.ToUpper();

            if (Start.Length > 6)
            {
                Start = StartDefault;
            }

            bool hasInvalidCharacter = Start.Any(c => ((c < '0' || c > '9') && (c < 'A' || c > 'Z')));
            if (hasInvalidCharacter)
            {
                Start = StartDefault;
            }

            AlphaNumericOutput = new List<string>();

            var lastKnownGoodString = "temp";

            for (int i = 0; i < Count + 1; i++)
            {
                char[] chars = Start.ToCharArray();

                long number = 0;
                for (int j = 0; j < chars.Length; j++)
                {
                    //c[str] character     ---- Integer to Base 36 character
                    int digit = charList.IndexOf(chars[j].ToString()) + 1;
                    // Same bijective reading with A=1, in base 36. long arithmetic: six characters
                    // reach at most about 2.2e9, which fits without overflow.
                    number = (number*baseVal) + digit;
                }

                // Uses the same zero-based stepping: start "Z" gives Z, 0, 1, and 9 is followed by
                // AA.
                number += i - 1;

                var outstr = charList[0];
                // With an empty start the first index is −1. The negative list index throws, the
                // catch leaves outstr as "A", and the loop below adds nothing.
                try
                {
                    outstr = charList[(int)(number%baseVal)];
                }
                catch (ArgumentOutOfRangeException)
                {

                }

                while (number >= baseVal)
                {

                    number = (number/baseVal) - 1;

                    outstr = charList[(int)(number%baseVal)] + outstr;
                }

                if (outstr.Length < CharCount)
                {
                    //pad outstr left
                    outstr = outstr.PadLeft(outstr.Length + (CharCount - outstr.Length), 'A');
                }

                var output = Prefix + outstr + Suffix;
                AlphaNumericOutput.Add(output);



                lastKnownGoodString = outstr;

            }

            ProcLastStringNumeric = lastKnownGoodString;


        }
    }
}
