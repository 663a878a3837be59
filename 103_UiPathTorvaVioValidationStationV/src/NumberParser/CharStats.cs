/*
 * Counts, in one pass over a string, its ASCII spaces, digits, possible decimal separators and all
 * other characters, and records the position and character of the last separator seen.
 * InvariantNumberParser decides from these counts which number format to try.
 */
using System.Linq;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser
{
    internal struct CharStats
    {
        public int NumOfSpaces;
        public int NumOfPossibleDecimalSeparators;
        public int NumOfOtherChars;
        public int NumOfNumbers;
        public int LastDecimalSeparatorIndex;
        public char LastDecimalSeparator;

        /// <summary>
        /// Includes the apostrophe and several raised-dot marks; any of these counts as a
        /// separator, though the parser only accepts ',' or '.' as the decimal mark.
        /// </summary>
        private static readonly char[] s_decimalSeparators = { '.', ',', '\'', '·', '˙', '⎖' };

        // For each character of a string sets correct char counter and store last decimal separator data (in case there is more than one)
        internal CharStats(string input)
        {
            NumOfSpaces = 0;
            NumOfPossibleDecimalSeparators = 0;
            NumOfOtherChars = 0;
            NumOfNumbers = 0;
            LastDecimalSeparatorIndex = 0;
            LastDecimalSeparator = '\0';

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // Only ' ' counts as a space; a tab or non-breaking space falls through to
                // NumOfOtherChars.
                if (c == ' ')
                {
                    NumOfSpaces++;
                    continue;
                }

                // Separators are tested before digits, and char.IsNumber also accepts numerals
                // outside ASCII.
                if (CanBeADecimalSeparator(c))
                {
                    LastDecimalSeparatorIndex = i;
                    NumOfPossibleDecimalSeparators++;
                    LastDecimalSeparator = c;
                }
                else if (char.IsNumber(c))
                {
                    NumOfNumbers++;
                }
                else
                {
                    NumOfOtherChars++;
                }
            }
        }

        public static bool CanBeADecimalSeparator(char c)
        {
            return s_decimalSeparators.Contains(c);
        }
    }
}
