/*
 * Translates between Excel column letters and 1-based column indexes, and parses, resizes and
 * qualifies A1-style addresses. It classifies an address as column-only ("A:C"), row-only ("1:5")
 * or cell based, and prefixes sheet names, quoting them when they contain listed special
 * characters. Column-letter conversion is the shared validator, and its ExcelException is what
 * rejects bad column names across the other helpers. Two small classes carry parsed column and row
 * spans.
 */
using ClosedXML.Excel;
using System;
using System.Linq;
using UiPath.Excel.Properties;
using UiPath.Excel.OpenXml;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UiPath.Excel.Helpers
{
    public static class ExcelUtilities
    {
        #region Constants & Fields

        /// <summary>
        /// Counts 'A' through 'Z', which gives 26, the base used for column letters.
        /// </summary>
        private static readonly int AlphabetLength = Enumerable.Range('A', 'Z' - 'A' + 1).Count();
        /// <summary>
        /// A character class of punctuation and space; a sheet name containing any of these is
        /// wrapped in single quotes.
        /// </summary>
        private static readonly string SpecialCharsRegex = @"[-` !~@#$%^&)(_=+}{|;,<.>]";

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the letters as base-26 digits where A is 1 and Z is 26, so "AB" gives 1*26 + 2 =
        /// 28. An empty string returns 0.
        /// </summary>
        public static int ConvertColumnLetterToColumnIndex(string columnLetter)
        {
            columnLetter = columnLetter.ToUpper(); // ignore case if any
            var colIndex = 0;
            for (var i = 0; i < columnLetter.Length; i++)
            {
                if (columnLetter[i] < 'A' || columnLetter[i] > 'Z')
                {
                    // Any character outside A to Z after upper-casing, such as a digit or '$', is
                    // rejected.
                    throw new ExcelException(string.Format(UiPath_Excel.ColumnDoesNotExist, columnLetter));
                }
                colIndex *= AlphabetLength;
                colIndex += (int)(columnLetter[i] - 'A') + 1;

                // The limit is checked after each letter, so an overlong name fails before the
                // index can grow further.
                if (colIndex > ExcelConstants.XslxMaxColumnIndex)
                {
                    throw new ExcelException(string.Format(UiPath_Excel.ColumnDoesNotExist, columnLetter));
                }
            }

            return colIndex;
        }

        /// <summary>
        /// Inverse of the letter-to-index conversion. For 28, the remainder (28-1)%26 = 1 gives 'B'
        /// and leaves (28-1)/26 = 1, then the remainder 0 gives 'A', producing "AB". An index of
        /// zero or less gives an empty string.
        /// </summary>
        public static string ConvertColumnIndexToColumnLetter(int colIndex)
        {
            int indexTrack = colIndex;
            string columnName = string.Empty;
            int indexMod = 0;
            while (indexTrack > 0)
            {
                indexMod = (indexTrack - 1) % AlphabetLength;
                // Appending the index  mod to 65 to get the correct alphabet
                columnName = ((char)(65 + indexMod)).ToString() + columnName;
                indexTrack = (indexTrack - indexMod) / AlphabetLength;
            }
            return columnName;
        }

        /// <summary>
        /// Keeps the top-left corner of the source and builds a range numberOfRows tall and
        /// numberOfColumns wide. For example, "B3:D10" with 2 rows and 3 columns gives first column
        /// 2 and first row 3, then last row 3+2-1 = 4 and last column 2+3-1 = 4 ("D"), producing
        /// "B3:D4".
        /// </summary>
        public static string ResizeExcelRange(string sourceRange, int numberOfRows, int numberOfColumns)
        {
            if (numberOfRows < 0)
            {
                throw new ExcelException("Number of rows cannot be negative.");
            }
            if (numberOfColumns < 0)
            {
                throw new ExcelException("Number of columns cannot be negative.");
            }

            // Removing '$' lets absolute references such as "$B$3" parse the same as "B3".
            sourceRange = sourceRange.Replace("$", "");
            int firstRow, lastRow, firstColumn;
            string lastColumn;
            
            // A column-only range such as "C:F" starts at column C on the first sheet row.
            if (IsColumnAddress(sourceRange))
            {
                firstColumn = ConvertColumnLetterToColumnIndex(sourceRange.Split(':')[0]);
                firstRow = ExcelConstants.FirstRowIndex;
            }
            else if (IsRowAddress(sourceRange))
            {
                firstRow = int.Parse(sourceRange.Split(':')[0]);
                firstColumn = ExcelConstants.MinColumnIndex;
            }
            else
            {
                // Only the part before ':' is used. The column is the leading run of non-digits
                // and the row is everything from the first digit, so "B3" gives "B" and "3".
                var sourceRangeParts = sourceRange.Split(':');
                bool IsNotDigit(char j) => j < '0' || j > '9';
                string JoinStr(string agg, char c) => agg + c;
                string GetRow(string range) => range.SkipWhile(IsNotDigit).Aggregate("", JoinStr);
                string GetColumn(string range) => range.TakeWhile(IsNotDigit).Aggregate("", JoinStr);
                var firstRowStr = GetRow(sourceRangeParts[0]);
                var firstColumnStr = GetColumn(sourceRangeParts[0]);
                // A start with no leading letters, such as "3B", has no column part and is
                // reported as an unknown format.
                if (firstColumnStr.IsNullOrEmpty())
                {
                    throw new ExcelException("Unknown range format \"" + sourceRange + "\"");
                }
                firstColumn = ConvertColumnLetterToColumnIndex(firstColumnStr);
                if (!int.TryParse(firstRowStr, out firstRow))
                {
                    throw new ExcelException("Unknown range format \"" + sourceRange + "\"");
                }
            }

            lastRow = firstRow + numberOfRows - 1;
            lastColumn = ConvertColumnIndexToColumnLetter(firstColumn + numberOfColumns -1);

            return $"{ConvertColumnIndexToColumnLetter(firstColumn)}{firstRow}:{lastColumn}{lastRow}";
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Only the character class decides: "My Sheet" becomes "'My Sheet'", "Sheet1" is
        /// unchanged, and null stays null.
        /// </summary>
        internal static string WrapSheetNameIfNeeded(string sheetName)
        {
            if (sheetName != null)
            {
                var regex = new Regex(SpecialCharsRegex);
                var specialCharMatches = regex.Matches(sheetName);
                if ((specialCharMatches?.Count ?? 0) > 0)
                {
                    return "'" + sheetName + "'";
                }
            }

            return sheetName;
        }

        /// <summary>
        /// An address that already contains '!' is returned unchanged and the sheet argument is
        /// ignored. An empty range yields just the (possibly quoted) sheet name, no sheet yields
        /// just the range, and otherwise the result is "Sheet!range".
        /// </summary>
        internal static string GetRangeFullName(this string range, string sheet = null)
        {
            var sheetName = WrapSheetNameIfNeeded(sheet);

            if (range?.Contains('!') == true)
            {
                return range;
            }

            if (range.IsNullOrEmpty()) 
            {
                return sheetName;
            }

            if (sheetName.IsNullOrEmpty())
            {
                return range;
            }

            return sheetName + "!" + range;
        }

        /// <summary>
        /// Prefixes the quoted sheet and its separator when a sheet is given. A column-only address
        /// such as "A:C" gets ExcelConstants.MinColumnIndex appended to its first part and
        /// maxNumberOfSheetRows to its second; with the default this gives "A" + MinColumnIndex +
        /// ":C1048576". Other addresses are kept as written.
        /// </summary>
        internal static string GetRangeAbsoluteName(string localAddress, string sheetName = null, int maxNumberOfSheetRows = 1048576)
        {
            string sheetAddress = string.Empty;
            string rangeAddress = string.Empty;

            if (localAddress == null)
            {
                throw new ArgumentNullException(nameof(localAddress));
            }

            if (sheetName != null)
            {
                sheetAddress = $@"{WrapSheetNameIfNeeded(sheetName)}{ExcelConstants.SheetAndAddressSeparator}";
            }

            if (IsColumnAddress(localAddress))
            {
                var ranges = localAddress.Split(ExcelConstants.LocalAddressSeparator);
                var firstRangeAddress =  $@"{ranges[0]}{ExcelConstants.MinColumnIndex}";
                var secondRangeAddress = $@"{ranges[1]}{maxNumberOfSheetRows}";
                rangeAddress = $@"{firstRangeAddress}{ExcelConstants.LocalAddressSeparator}{secondRangeAddress}";
            }
            else
            {
                rangeAddress = localAddress;
            }

            return sheetAddress + rangeAddress;
        }

        /// <summary>
        /// Turns a list of column spans into start/end pairs. A lone column such as "E" becomes E
        /// to E because First and Last are the same part.
        /// </summary>
        internal static IEnumerable<AbsoluteColumnRangeAddress> GetColumnOnlyAddresses(string address)
        {
            var result = new List<AbsoluteColumnRangeAddress>();
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentNullException(UiPath_Excel.ExcelAddress_NullOrEmptyException);
            }

            var ranges = address.Split(ExcelConstants.MultipleRangesSeparator);
            foreach (var range in ranges)
            {
                // An empty entry, as left by a doubled or trailing separator, rejects the whole
                // address.
                if (string.IsNullOrEmpty(range))
                {
                    throw new AddressParseException(
                        string.Format(UiPath_Excel.ExcelAddress_InvalidException, address),
                        address);
                }
                var extremities = range.Trim().Split(ExcelConstants.LocalAddressSeparator);
                // More than one ':' in a span, such as "A:B:C", is rejected.
                if (extremities.Length > 2)
                {
                    throw new AddressParseException(
                        string.Format(UiPath_Excel.ExcelAddress_InvalidException, address),
                        address);
                }

                var firstValidName = GetValidColumnName(extremities.First());
                var lastValidName = GetValidColumnName(extremities.Last());
                if (firstValidName == null || lastValidName == null)
                {
                    throw new AddressParseException(
                        string.Format(UiPath_Excel.ExcelAddress_InvalidException, address),
                        address);
                }

                result.Add(new AbsoluteColumnRangeAddress(firstValidName, lastValidName));
            }

            return result;
        }

        /// <summary>
        /// Trims and upper-cases the name, then runs the index conversion only for its
        /// ExcelException on non-letters or columns past the limit; the index itself is discarded.
        /// Null or empty gives null, while an all-space string trims to "" and is returned as ""
        /// because "" converts to 0 without throwing.
        /// </summary>
        internal static string GetValidColumnName(string columnWannaBe)
        {
            if (string.IsNullOrEmpty(columnWannaBe))
            {
                return null;
            }

            var validColumnName = columnWannaBe.Trim().ToUpper();
            ConvertColumnLetterToColumnIndex(validColumnName);
            return validColumnName;
        }

        /// <summary>
        /// "A:C" and "$A:$C" count as column addresses; "A1:C3" does not because it has digits, and
        /// "A" does not because it lacks the separator.
        /// </summary>
        internal static bool IsColumnAddress(string localAddress)
        {
            return !localAddress.Any(char.IsDigit) && localAddress.Contains(ExcelConstants.LocalAddressSeparator);
        }

        /// <summary>
        /// "1:5" counts as a row address; "A1:A5" does not because it contains letters.
        /// </summary>
        internal static bool IsRowAddress(string localAddress)
        {
            return !localAddress.Any(char.IsLetter) && localAddress.Contains(ExcelConstants.LocalAddressSeparator);
        }

        internal static bool IsSingleCell(this string localAddress)
        {
            return OpenXmlCellAddress.CellAddressRegex.Match(localAddress).Success;
        }

        /// <summary>
        /// Yields row spans lazily for each comma-separated part, so parse errors surface only
        /// while enumerating. A column span covers rows 1 to the last sheet row. Otherwise the row
        /// is the text after the last '$', so "$B$2:$D$9" gives 2 to 9 and "$5" gives 5 to 5.
        /// </summary>
        internal static IEnumerable<AbsoluteRowRangeAddress> GetRowTuple(string xlA1Address)
        {
            var ranges = xlA1Address.Split(',');
            foreach (var range in ranges)
            {
                var rangeExtremities = range.Split(':');
                if (rangeExtremities.Length == 2)
                {
                    var firstRow = 1;
                    var lastRow = ExcelConstants.XslxLastRowIndex;
                    // The check runs on each range within the address.
                    if(!IsColumnAddress(range))
                    {
                        firstRow = int.Parse(rangeExtremities[0].Split('$').Last());
                        lastRow = int.Parse(rangeExtremities[1].Split('$').Last());
                    }
                    yield return new AbsoluteRowRangeAddress(firstRow, lastRow);
                }
                else
                {
                    var tupleValue = int.Parse(range.Split('$').Last());
                    yield return new AbsoluteRowRangeAddress(tupleValue, tupleValue);
                }
            }
        }

        /// <summary>
        /// "Sheet1!A1" becomes "A1"; when several '!' are present only the text between the first
        /// and second is returned.
        /// </summary>
        internal static string StripSheetIdentifierIfNeeded(string address)
        {
            if (!address.Contains('!'))
            {
                return address;
            }

            var sheetIdentifierTokens = address.Split('!');
            if (sheetIdentifierTokens.Length < 2)
            {
                return address; // not a valid address
            }

            return sheetIdentifierTokens[1];
        }

        #endregion
    }

    /// <summary>
    /// Column span held as letter strings, with value equality on ordinal string matches of Start
    /// and End; the hash combines both parts with a 397 multiplier.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class AbsoluteColumnRangeAddress
    {
        public AbsoluteColumnRangeAddress(string start, string end)
        {
            Start = start;
            End = end;
        }
        public string Start { get; private set; }
        public string End { get; private set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as AbsoluteColumnRangeAddress);
        }

        public override int GetHashCode()
        {
            return ((Start != null ? Start.GetHashCode() : 0) * 397) ^ (End != null ? End.GetHashCode() : 0);
        }

        internal bool Equals(AbsoluteColumnRangeAddress absoluteColumnRange)
        {
            if (absoluteColumnRange == null)
            {
                return false;
            }

            return (Start == absoluteColumnRange.Start && End == absoluteColumnRange.End);
        }
    }

    /// <summary>
    /// Row span whose constructor orders its ends, so (9, 2) is stored as Start 2 and End 9.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class AbsoluteRowRangeAddress
    {
        public AbsoluteRowRangeAddress(int start, int end)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
        }

        public int Start { get; private set; }
        public int End { get; private set; }
    }
}
