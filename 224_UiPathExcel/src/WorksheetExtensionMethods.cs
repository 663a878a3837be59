using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;
using OuterRange = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel
{
    internal static class WorksheetExtensionMethods
    {
        /// <summary>
        /// Used to determine the top left of a sheet that uses a type range of sheet
        /// </summary>
        private const string SheetTopLeftCellAddress = "$A$1";

        /// <summary>
        /// Gets the cell, in the given column, of the first row below the used range of the worksheet extended to A1.
        /// </summary>
        /// <remarks>
        /// If the destinationSheet is empty (its extended used range is only A1 and A1 has no value),
        /// the returned cell is on the first row.
        /// </remarks>
        public static OuterRange GetDestinationAppendRange(this Worksheet destinationSheet, int startingColumnIndex)
        {
            // The extended range is released when the block ends, so only the new cell range
            // escapes the method.
            using (destinationSheet.GetUsedRangeExtendedTopLeft().DisposeWithReleaseComObject(out OuterRange existingRange))
            {
                // Only a single-cell A1 range can be empty; any larger extended range already
                // holds data.
                var isEntirewSheet = existingRange.Address == SheetTopLeftCellAddress;
                var isSheetEmpty = isEntirewSheet && string.IsNullOrWhiteSpace(existingRange.Cells[1, 1].Value2?.ToString());
                // An empty sheet gives 1 row and no offset, so appending starts on row 1;
                // otherwise one past the last row, e.g. a range A1:D10 gives row 11.
                var lastRow = RangeExtensionMethods.RowsCount(existingRange) + (isSheetEmpty ? 0 : 1);
                var startingColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(startingColumnIndex);
                return destinationSheet.Range[$"${startingColumnLetter}{lastRow}"];
            }
        }

        public static OuterRange GetDestinationAppendRange(this Worksheet destinationSheet, ExcelRangeInfo rangeToAppendToInfo, int startingColumnIndex)
        {
            if (rangeToAppendToInfo.Type == ExcelRangeType.Sheet)
            {
                return GetDestinationAppendRange(destinationSheet, startingColumnIndex);
            }
            else
            {
                // A named range is resolved on this sheet and the append cell is taken below that
                // range rather than the sheet.
                using (destinationSheet.Range[rangeToAppendToInfo.Name].DisposeWithReleaseComObject(out OuterRange rangeToAppendTo))
                {
                    return rangeToAppendTo.GetDestinationAppendRange(startingColumnIndex);
                }
            }
        }

        /// <summary>
        /// Extends the used range of the worksheet based on the usedrange of the worksheet top-left cell.
        /// </summary>
        public static OuterRange GetUsedRangeExtendedTopLeft(this Worksheet sheet, bool excludeHeaders = false)
        {
            using (sheet.UsedRange.DisposeWithReleaseComObject(out OuterRange usedRange))
            {
                var topLeftAddress = excludeHeaders ? $"$A$2" : SheetTopLeftCellAddress;
                // The last row and column are computed from the used range's own offset, e.g. a
                // used range C3:E7 (Row 3, 5 rows, Column 3, 3 columns) gives A1:E7, or A2:E7 when
                // headers are excluded.
                var address = $"{topLeftAddress}:${ExcelUtilities.ConvertColumnIndexToColumnLetter(usedRange.Column + RangeExtensionMethods.ColumnsCount(usedRange) - 1)}{RangeExtensionMethods.RowsCount(usedRange) + usedRange.Row - 1}";
                return sheet.Range[address];
            }
        }
    }
}
