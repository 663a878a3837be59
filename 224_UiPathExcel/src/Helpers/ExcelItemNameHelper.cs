/*
 * Converts the `_xHHHH_` escapes used in OpenXML item names back into the characters they encode,
 * and checks whether a string is usable as an Excel defined name. The conversion splits on a regex
 * whose single capture group holds the four hex digits. The matched digits therefore land at odd
 * positions of the split result, and each of those is turned back into one character.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UiPath.Excel.Helpers
{
    internal static class ExcelItemNameHelper
    {
        #region Fields

        private static readonly Regex SpecialCharRegex = new Regex(SpecialCharRegexTemplate);
        /// <summary>
        /// Matches whole names of the form R, digits, C, digits, where either digit run may be
        /// empty, such as "RC", "R1C1" or "R12C".
        /// </summary>
        private static readonly Regex R1C1Regex = new Regex(RowColumnCellReferenceFormat);

        private static readonly char[] AllowedNonLetterOrDigitChars = { '.', '\\', '_' };
        private const string SpecialCharRegexTemplate = "_x([0-9a-fA-F]{4})_";
        private const string RowColumnCellReferenceFormat = "^R[0-9]*C[0-9]*$";

        #endregion

        #region Methods

        /// <summary>
        /// Converts OpenXML-processed excel item names back to its original name.
        /// For instance, some special characters are stored as _x0000_ hex values in OpenXML, which is an escaped representation. 
        /// This method converts them back to what they originally were.
        /// </summary>
        /// <example>"test_x005f_" would be converted to "test_"</example>
        public static string ConvertOpenXmLToExcelItemName(string itemName)
        {
            // A null name stays null, so callers can pass missing OpenXML attribute values
            // straight through.
            if (itemName == null)
                return null;

            // If expanding an escape throws, the name is returned exactly as stored instead of
            // failing the caller.
            try
            {
                return ExpandHexCharRepresentation(itemName);
            }
            catch (Exception)
            {
                return itemName;
            }
        }

        public static bool IsValidExcelName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            // The comparison is case-insensitive, so "c", "C", "r" and "R" are all rejected as
            // names.
            var upperCaseName = name.ToLowerInvariant();
            if (upperCaseName == "c" || upperCaseName == "r")
                return false;

            var firstLetter = name[0];
            var validFirstChars = firstLetter == '_' || firstLetter == '\\' || char.IsLetter(firstLetter);
            if (!validFirstChars)
                return false;

            // The first-character check lets "R1C1" through because it starts with a letter, so
            // R1C1-style references are rejected here.
            var isR1C1 = R1C1Regex.IsMatch(name);
            if (isR1C1)
                return false;

            // Every character must be a letter, a digit, '.', '\\' or '_'; a space or '-' makes
            // the name invalid.
            foreach (var ch in name)
                if (!char.IsLetterOrDigit(ch) && !AllowedNonLetterOrDigitChars.Contains(ch))
                    return false;

            return true;
        }

        #endregion

        #region Private Methods

        private static string ExpandHexCharRepresentation(string stringWithHexChars)
        {
            // For "test_x005f_" the split gives ["test", "005f", ""], with plain text at even
            // indices and captured hex at odd indices.
            string[] stringTokens = SpecialCharRegex.Split(stringWithHexChars);
            var expandedString = new StringBuilder();

            for (int i = 0; i < stringTokens.Length; i++)
            {
                if (i % 2 == 0)
                {
                    expandedString.Append(stringTokens[i]);
                }
                else
                {
                    // "005f" is parsed as hexadecimal 0x5F and appended as the character '_', so
                    // the result is "test_".
                    expandedString.Append(Convert.ToChar(Convert.ToUInt32(stringTokens[i], 16)));
                }
            }

            return expandedString.ToString();
        }

        #endregion
    }
}
