/*
 * Parses a plain number string to a double, deciding whether ',' or '.' is the decimal mark from
 * where a single separator sits. With exactly one ',' or '.' one or two characters from the end,
 * the string is read with a culture whose decimal mark is that character; otherwise only an
 * all-digit string is accepted.
 */
using System;
using System.Globalization;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser
{
    internal class InvariantNumberParser
    {
        /// <summary>
        /// Chosen only for their decimal marks: sv-SE uses ',' and en-US uses '.'.
        /// </summary>
        private static readonly CultureInfo s_CommaDecimalSeparator = new CultureInfo("sv-SE");
        private static readonly CultureInfo s_DotDecimalSeparator = new CultureInfo("en-US");
        private static readonly CultureInfo s_Invariant = CultureInfo.InvariantCulture;

        internal static bool TryParse(string input, out double value)
        {
            // The input must not be null; an empty string passes the checks below and then fails
            // in double.TryParse.
            var charStatistics = new CharStats(input);

            var length = input.Length;

            // Any sign, letter, currency symbol or non-space whitespace rejects the input
            // outright, so "-5" fails.
            if (charStatistics.NumOfOtherChars > 0)
            {
                value = 0;
                return false;
            }

            if (charStatistics.NumOfPossibleDecimalSeparators == 1
                && (charStatistics.LastDecimalSeparator == ',' || charStatistics.LastDecimalSeparator == '.'))
            {
                // For example "1 234,56": the comma is at index 5 of 8 characters, which is length
                // - 3, so the spaces are dropped and sv-SE reads 1234.56. The index is counted
                // before the spaces are removed.
                if ((charStatistics.LastDecimalSeparatorIndex == length - 2) // 1234.5 or 1234,5
                    || (charStatistics.LastDecimalSeparatorIndex == length - 3)) // 1234.56 or 1234,56
                {
                    var numberFormat = GetFormatProviderBasedOnDecimalSeparator(charStatistics.LastDecimalSeparator);
                    if (charStatistics.NumOfSpaces > 0)
                    {
                        input = input.Replace(" ", string.Empty);
                    }

                    // AllowDecimalPoint alone permits no sign or group separator; the spaces are
                    // already gone.
                    return double.TryParse(input, NumberStyles.AllowDecimalPoint, numberFormat, out value);
                }
            }

            // Reached when there is no separator, or more than one, or a single one that is not
            // ',' or '.' or sits too far from the end. Only plain digits are accepted, so "1,234"
            // and "1.234.567" fail.
            if (charStatistics.NumOfNumbers == length)
                return double.TryParse(input, NumberStyles.None, s_Invariant, out value);

            value = 0;
            return false;
        }

        /// <summary>
        /// Called only after TryParse has matched ',' or '.', so the throwing branch is not reached
        /// from there.
        /// </summary>
        private static IFormatProvider GetFormatProviderBasedOnDecimalSeparator(char separator)
        {
            switch (separator)
            {
                case ',': return s_CommaDecimalSeparator;
                case '.': return s_DotDecimalSeparator;
                default: throw new ArgumentException("Only ',' and '.' are supported.");
            }
        }
    }

}
