/*
 * Turns A1 and R1C1 address text into row and column parts that later code can measure and
 * compare. Range parsing drops any sheet prefix up to the last '!', splits at ':' and hands each
 * half to a cell parser; a bare cell address becomes a range whose two ends are the same cell.
 * Whole-row and whole-column A1 forms are widened to the sheet's edges. R1C1 forms leave the open
 * side null instead, and the range predicates count a null side as spanning the sheet in that
 * direction. Numbers are parsed with the invariant culture.
 */
using System.Globalization;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Office2010.ExcelAc;
using System;
using System.Linq;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    internal class ExcelAddressParser
    {
        /// <summary>
        /// Float style lets the row and column digits carry surrounding whitespace or a leading
        /// sign.
        /// </summary>
        private const NumberStyles NumberStyle = NumberStyles.Float;
        private static readonly CultureInfo ParseCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// One end of a range. RowNumber is nullable so that a column-only R1C1 address can leave
        /// it unset, and the two flags record which parts carried a '$'.
        /// </summary>
        internal class ParsedCellAddress
        {
            public int? RowNumber { get; set; }
            public string ColumnLetter { get; set; }
            public int ColumnIndex { get; set; }
            public bool IsFixedRow { get; set; }
            public bool IsFixedColumn { get; set; }

            public ParsedCellAddress(int rowNumber, string columnLetter, bool isFixedRow, bool isFixedColumn)
            {
                RowNumber = rowNumber;
                ColumnLetter = columnLetter;
                // ColumnIndex is worked out once here from the letter, so assigning ColumnLetter
                // later does not update it.
                ColumnIndex = ExcelUtilities.ConvertColumnLetterToColumnIndex(ColumnLetter);
                IsFixedRow = isFixedRow;
                IsFixedColumn = isFixedColumn;
            }

            /// <summary>
            /// Used for R1C1 parsing, where row or column may stay null and ColumnIndex stays 0 when the column is open.
            /// </summary>
            public ParsedCellAddress()
            {
                
            }

            /// <summary>
            /// Gives e.g. "B12". '$' markers are not written back, and a null part prints as
            /// nothing, so a row-only R1C1 end gives just "5".
            /// </summary>
            public string ToStringAddress()
            {
                return $"{ColumnLetter}{RowNumber}";
            }
        }

        /// <summary>
        /// Both ends are kept in the order they were written, without reordering. TopRow and
        /// LeftCol therefore describe the first-written end even for text such as "D5:B2".
        /// </summary>
        internal class ParsedRangeAddress
        {
            public ParsedCellAddress FirstAddress { get; set; }
            public ParsedCellAddress LastAddress { get; set; }

            /// <summary>
            /// An open row or a missing end reads as 0 here rather than null.
            /// </summary>
            public int TopRow => FirstAddress?.RowNumber ?? 0;
            public int BottomRow => LastAddress?.RowNumber ?? 0;
            public string LeftCol => FirstAddress?.ColumnLetter;
            public string RightCol => LastAddress?.ColumnLetter;
            public int LeftColIndex => FirstAddress?.ColumnIndex ?? 0;
            public int RightColIndex => LastAddress?.ColumnIndex ?? 0;


            /// <summary>
            /// Works from the letters rather than the stored indexes. For example, B to D gives 4 -
            /// 2 + 1 = 3, and an end with no column letter gives 0.
            /// </summary>
            public int GetNumberOfColumns()
            {
                if (FirstAddress?.ColumnLetter == null || LastAddress?.ColumnLetter == null)
                {
                    return 0;
                }
                int firstColIndex = ExcelUtilities.ConvertColumnLetterToColumnIndex(FirstAddress.ColumnLetter);
                int lastColIndex = ExcelUtilities.ConvertColumnLetterToColumnIndex(LastAddress.ColumnLetter);
                return lastColIndex - firstColIndex + 1;
            }

            /// <summary>
            /// True only when both ends exist and name the same cell, as with "C4" or "C4:C4".
            /// </summary>
            public bool IsCellAddress()
            {
                return FirstAddress != null && LastAddress != null && LeftColIndex == RightColIndex && TopRow == BottomRow;
            }

            /// <summary>
            /// One row counts as full when neither end has a column, or when the ends run from A to
            /// XFD. The A1 text "3:3" is stored as A3:XFD3 and so qualifies.
            /// </summary>
            public bool IsFullRowAddress()
            {
                return FirstAddress?.RowNumber == LastAddress?.RowNumber && (FirstAddress?.ColumnLetter == null
                       && LastAddress?.ColumnLetter == null ||
                FirstAddress?.ColumnLetter == ExcelConstants.FirstColumnName && LastAddress?.ColumnLetter == ExcelConstants.XslxMaxColumnName);
            }

            /// <summary>
            /// Same column test as above but without the single-row check, so "2:5" (stored as
            /// A2:XFD5) qualifies.
            /// </summary>
            public bool IsFullRowsAddress()
            {
                return FirstAddress?.ColumnLetter == null && LastAddress?.ColumnLetter == null ||
                       FirstAddress?.ColumnLetter == ExcelConstants.FirstColumnName && LastAddress?.ColumnLetter == ExcelConstants.XslxMaxColumnName;
            }

            /// <summary>
            /// Columns are full when both rows are open, or when the rows run from 1 to 1048576.
            /// The A1 text "B:D" is stored as B1:D1048576 and qualifies.
            /// </summary>
            public bool IsFullColumnsAddress()
            {
                return FirstAddress?.RowNumber == null && LastAddress?.RowNumber == null ||
                       FirstAddress?.RowNumber == ExcelConstants.FirstRowIndex && LastAddress?.RowNumber == ExcelConstants.XslxLastRowIndex;
            }

            /// <summary>
            /// Requires either all four parts open, or exactly the corners A1 and XFD1048576;
            /// &amp;&amp; binds tighter than ||, which splits the two cases.
            /// </summary>
            public bool IsWholeSheetAddress()
            {
                return FirstAddress?.ColumnLetter == null && LastAddress?.ColumnLetter == null && FirstAddress?.RowNumber == null && LastAddress?.RowNumber == null
                        || FirstAddress?.ColumnLetter == ExcelConstants.FirstColumnName && LastAddress?.ColumnLetter == ExcelConstants.XslxMaxColumnName &&
                       FirstAddress.RowNumber == ExcelConstants.FirstRowIndex && LastAddress.RowNumber == ExcelConstants.XslxLastRowIndex;
            }

            /// <summary>
            /// Two null rows compare equal under lifted equality, so an R1C1 range with no rows
            /// also returns true.
            /// </summary>
            public bool IsSingleRow()
            {
                return FirstAddress?.RowNumber == LastAddress?.RowNumber;
            }

            /// <summary>
            /// Needs both ends to be set. Open parts print as empty, so the R1C1 text "C2:C4" comes
            /// back as "B:D".
            /// </summary>
            public string ToStringAddress()
            {
                return $"{FirstAddress.ColumnLetter}{FirstAddress.RowNumber}:{LastAddress.ColumnLetter}{LastAddress.RowNumber}";
            }

            /// <summary>
            /// Tests whether this range's top-left cell lies inside parsedRange after stretching
            /// parsedRange right by columnOffset columns and down by rowOffset rows. Example:
            /// parsedRange B2:C3 with columnOffset 1 reaches column 4, so a range starting at D2 is
            /// inside and one starting at E2 is not.
            /// </summary>
            public bool TopLeftCornerInRange(ParsedRangeAddress parsedRange, int columnOffset = 0, int rowOffset = 0)
            {
                int parsedRangeRightColIndex = parsedRange.RightColIndex + columnOffset;
                int parsedRangeBottomRow = parsedRange.BottomRow + rowOffset;
                bool inColumn = parsedRange.LeftColIndex <= LeftColIndex && LeftColIndex <= parsedRangeRightColIndex;
                bool inRow = parsedRange.TopRow <= TopRow && TopRow <= parsedRangeBottomRow;
                return inColumn && inRow;
            }
        }

        /// <summary>
        /// Returns null for null input. Only the first two pieces around ':' are read.
        /// </summary>
        public static ParsedRangeAddress ParseRangeA1Address(string a1Address)
        {
            if (a1Address == null)
            {
                return null;
            }

            ParsedRangeAddress parsedRange = new ParsedRangeAddress();
            // Taking the text after the last '!' keeps the address even when the sheet part itself
            // holds a '!'.
            var addressAfterSheetName = a1Address.Contains(ExcelConstants.SheetAndAddressSeparator) ? a1Address.Substring(a1Address.LastIndexOf(ExcelConstants.SheetAndAddressSeparator) + 1) : a1Address;
            string leftAddress, rightAddress;
            if (addressAfterSheetName.Contains(ExcelConstants.LocalAddressSeparator))
            {
                string[] addresses = addressAfterSheetName.Split(ExcelConstants.LocalAddressSeparator);
                leftAddress = addresses[0];
                rightAddress = addresses[1];
            }
            else
            {
                leftAddress = addressAfterSheetName;
                rightAddress = addressAfterSheetName;
            }

            // A cell-shaped left half means both halves are parsed as cells. Otherwise the text is
            // a whole-row or whole-column form whose ends are completed below.
            if (XLHelper.IsValidA1Address(leftAddress))
            {
                parsedRange.FirstAddress = ParseA1CellAddress(leftAddress);
                parsedRange.LastAddress = ParseA1CellAddress(rightAddress);
            }
            else
            {
                // '$' markers are dropped here, so the widened ends are never marked as fixed.
                leftAddress = leftAddress.Replace(ExcelConstants.AbsoluteCellReference, string.Empty);
                rightAddress = rightAddress.Replace(ExcelConstants.AbsoluteCellReference, string.Empty);

                // A leading digit means rows: "2:5" becomes A2 and XFD5, and a lone "5" becomes
                // A5:XFD5. Otherwise the text means columns: "B:D" becomes B1 and D1048576.
                if (char.IsDigit(leftAddress[0]))
                {
                    parsedRange.FirstAddress = ParseA1CellAddress(ExcelConstants.FirstColumnName + leftAddress);
                    parsedRange.LastAddress = ParseA1CellAddress(ExcelConstants.XslxMaxColumnName + rightAddress);
                }
                else
                {
                    parsedRange.FirstAddress = ParseA1CellAddress(leftAddress + ExcelConstants.FirstRowIndex);
                    parsedRange.LastAddress = ParseA1CellAddress(rightAddress + ExcelConstants.XslxLastRowIndex);
                }
            }

            return parsedRange;
        }

        /// <summary>
        /// Returns null for null input. Upper-casing lets "r2c3" parse. Unlike the A1 path, open
        /// sides stay null rather than widened, because the cell parser is called with its default
        /// that allows row-only and column-only parts.
        /// </summary>
        public static ParsedRangeAddress ParseRangeR1C1Address(string r1C1Address)
        {
            if (r1C1Address == null)
            {
                return null;
            }

            ParsedRangeAddress parsedRange = new ParsedRangeAddress();
            var addressAfterSheetName = r1C1Address.Contains(ExcelConstants.SheetAndAddressSeparator) ? r1C1Address.Substring(r1C1Address.LastIndexOf(ExcelConstants.SheetAndAddressSeparator) + 1) : r1C1Address;
            addressAfterSheetName = addressAfterSheetName.ToUpper();
            string leftAddress, rightAddress;
            if (addressAfterSheetName.Contains(ExcelConstants.LocalAddressSeparator))
            {
                string[] addresses = addressAfterSheetName.Split(ExcelConstants.LocalAddressSeparator);
                leftAddress = addresses[0];
                rightAddress = addresses[1];
            }
            else
            {
                leftAddress = addressAfterSheetName;
                rightAddress = addressAfterSheetName;
            }
            parsedRange.FirstAddress = ParseR1C1CellAddress(leftAddress, true);
            parsedRange.LastAddress = ParseR1C1CellAddress(rightAddress, false);

            return parsedRange;
        }

        /// <summary>
        /// isFirstPart matters only when allowRowOrColOnlyAddresses is false. The missing side is
        /// then filled with the sheet's first edge for the first end and its last edge for the
        /// second end; a first-end "R3" gives row 3 in column A. Bracketed or empty numbers, as in
        /// "R[1]C" or "RC", make int.Parse throw a FormatException.
        /// </summary>
        public static ParsedCellAddress ParseR1C1CellAddress(string r1c1Adress, bool isFirstPart, bool allowRowOrColOnlyAddresses = true)
        {
            ParsedCellAddress parsedCellAddress = new ParsedCellAddress();
            var rIndex = r1c1Adress.IndexOf('R');
            if (rIndex >= 0)
            {
                var cIndex = r1c1Adress.IndexOf("C", rIndex);
                if (cIndex >= 0)
                {
                    // Trace "R2C3": rIndex 0 and cIndex 2 give row text "2" and column text "3",
                    // so the result is row 2, column C, index 3. The length cIndex - 1 covers just
                    // the row digits because 'R' sits at index 0.
                    parsedCellAddress.RowNumber = int.Parse(r1c1Adress.Substring(rIndex + 1, cIndex - 1), NumberStyle, ParseCulture);
                    var colIndex = int.Parse(r1c1Adress.Substring(cIndex + 1, r1c1Adress.Length - cIndex - 1), NumberStyle, ParseCulture);
                    parsedCellAddress.ColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(colIndex);
                    parsedCellAddress.ColumnIndex = colIndex;
                }
                else
                {
                    // Row-only form such as "R5". The column stays null unless widening is
                    // requested.
                    parsedCellAddress.RowNumber = int.Parse(r1c1Adress.Substring(rIndex + 1, r1c1Adress.Length - 1), NumberStyle, ParseCulture);
                    if (!allowRowOrColOnlyAddresses)
                    {
                        parsedCellAddress.ColumnLetter = isFirstPart ? ExcelConstants.FirstColumnName : ExcelConstants.XslxMaxColumnName;
                    }
                }
            }
            else
            {
                // Column-only form such as "C4", which leaves RowNumber null by default.
                var cIndex = r1c1Adress.IndexOf("C");
                if (cIndex >= 0)
                {
                    var colIndex =
                        int.Parse(r1c1Adress.Substring(cIndex + 1, r1c1Adress.Length - 1), NumberStyle, ParseCulture);
                    parsedCellAddress.ColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(colIndex);
                    parsedCellAddress.ColumnIndex = colIndex;
                    if (!allowRowOrColOnlyAddresses)
                    {
                        parsedCellAddress.RowNumber = isFirstPart ? ExcelConstants.FirstRowIndex : ExcelConstants.XslxLastRowIndex;
                    }
                }
                else // shouldn't enter here 
                {
                    throw new InvalidOperationException("Invalid R1C1 format " + r1c1Adress);
                }
            }

            return parsedCellAddress;
        }

        /// <summary>
        /// Walks past characters above '9' (letters, lowercase included) to find where the column
        /// ends, then checks for a '$' before the row. Trace "$B$12": the column is fixed, letters
        /// start at 1, and the scan stops at index 2 on '$'; so the row is fixed, the column is "B"
        /// and the row is 12. Text with no digit runs the scan past the end and throws.
        /// </summary>
        public static ParsedCellAddress ParseA1CellAddress(string cellAddressString)
        {
            var isColumnFixed = cellAddressString[0] == '$';
            var letterStartIndex = isColumnFixed ? 1 : 0;
            int letterEndIndex = letterStartIndex;
            while(cellAddressString[letterEndIndex] > '9') { letterEndIndex++; }
            var isRowFixed = cellAddressString[letterEndIndex] == '$';
            string colLetter;
            int row;
            if (isRowFixed)
            {
                // With a leading '$' the letters start one character in, so their length is
                // letterEndIndex - 1; without it, the length is letterEndIndex.
                colLetter = isColumnFixed ? cellAddressString.Substring(letterStartIndex, letterEndIndex - 1) : cellAddressString.Substring(letterStartIndex, letterEndIndex);
                row = int.Parse(cellAddressString.Substring(letterEndIndex + 1), NumberStyle, ParseCulture);
            }
            else
            {
                colLetter = isColumnFixed ? cellAddressString.Substring(letterStartIndex, letterEndIndex - 1) : cellAddressString.Substring(letterStartIndex, letterEndIndex);
                row = int.Parse(cellAddressString.Substring(letterEndIndex), NumberStyle, ParseCulture);
            }

            return new ParsedCellAddress(row, colLetter, isRowFixed, isColumnFixed);
        }
    }
}
