using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Helpers;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel.Windows.Helpers.Interop
{
    /// <summary>
    /// The `ExcelRange.Offset` method does not work properly over filtered ranges.
    /// Therefore, we need to write (part of) `FilteredDataHelper`, which returns the
    /// count (GetDistance) and index (Offset) of the visible rows instead.
    /// </summary>
    internal class FilteredDataHelper
    {
        // Since it's slow to get the visible rows from Excel,
        // we take the blocks in [i - 1000, i] and go further up
        // only if needed, for performance (at least that was the rationale behind it at the time)
        private const int _minStep = 1000;

        /// <summary>
        /// Every Excel object taken through this application is wrapped in a using block so the COM
        /// reference is released when the block ends.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;
        private readonly string _columnName;

        public FilteredDataHelper(ExtendedWorkbookApplication app, string columnName)
        {
            _app = app;
            _columnName = columnName;
        }

        /// <summary>
        /// Gets distance between the rows.<br/>
        /// *Does not preserve the order of rows*, but doesn't matter,
        /// since it only returns the count.
        /// </summary>
        /// <param name="firstRow">First row</param>
        /// <param name="lastRow">Last row</param>
        /// <returns>Count of rows in between (including the first row)</returns>
        public int GetDistance(int firstRow, int lastRow)
        {
            var count = 0;
            // An empty or reversed span counts as zero without asking Excel, so firstRow must be
            // below lastRow.
            if (firstRow >= lastRow) return count;
            var columnAdress = $"{_columnName}{firstRow}:{_columnName}{lastRow}";
            using (_app.XlObject(() => _app.CurrentWorksheet.Range[columnAdress], out var fullColumn))
            using (_app.XlObject(() => fullColumn.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible), out var visibleRows))
            {
                // The visible rows are summed and one is taken off, so the result counts the
                // visible rows after firstRow, and a span where only firstRow is visible gives
                // zero. With all rows hidden, the result stays 0.
                if (visibleRows != null)
                    count = GetVisibleRowRangesForSingleColumn(visibleRows).Sum(ra => ra.End - ra.Start + 1) - 1;
            }
            return count;
        }

        /// <summary>
        /// Gets an excel row address by it's index in the list of visible rows.
        /// </summary>
        /// <param name="row">Index of a visible row</param>
        /// <param name="visibleRanges">A range of visible rows</param>
        /// <returns>A row index corresponding to the given visible row index</returns>
        public int GetRowFromAddressList(int row, List<AbsoluteRowRangeAddress> visibleRanges)
        {
            // We don't assume they are _necessarily_ ordered
            int visibleIndex = 0;

            // Each range is inclusive at both ends, so rows 5 to 7 add 3 to the running visible
            // index.
            foreach (var range in visibleRanges)
            {
                int count = range.End - range.Start + 1;

                // Example: with ranges (2..4) and (9..10), visible index 3 falls in the second
                // range at 9 + (3 - 3) = 9.
                if (visibleIndex <= row && row < visibleIndex + count)
                {
                    return range.Start + (row - visibleIndex);
                }

                visibleIndex += range.End - range.Start + 1;
            }

            // Should not reach here - `row` is out of bounds in the visible rows
            return -1;
        }

        /// <summary>
        /// Gets a list of visible rows in a **single column**.
        /// Is not a complete helper method that works for both row/column ranges,
        /// since it lacks in couple of checks for it.
        /// </summary>
        /// <param name="visibleRows">A range of visible rows</param>
        /// <returns>A list of visible rows in a single column</returns>
        public List<AbsoluteRowRangeAddress> GetVisibleRowRangesForSingleColumn(Range visibleRows)
        {
            var visibleRanges = new List<AbsoluteRowRangeAddress>();
            using (_app.XlObject(() => visibleRows.Areas, out var areas))
            {
                // It is 1-indexed, not 0, as in typical C# code
                for (int i = 1; i <= areas.Count; i++)
                {
                    // Areas are read one at a time, and each one is released before the next is
                    // fetched.
                    using (_app.XlObject(() => areas[i], out var range))
                    {
                        // `range.Address` would work, but those are cell adresses in format `$A$255`, not numbers.
                        var rowRangeAddress = range.get_AddressLocal(true, true);
                        // One area may yield more than one row tuple, so AddRange is used instead
                        // of Add.
                        visibleRanges.AddRange(ExcelUtilities.GetRowTuple(rowRangeAddress));
                    }
                }
            }

            return visibleRanges;
        }

        /// <summary>
        /// This returns the end row of the last area, or -1 when the range has no areas or the
        /// address gives no tuple.
        /// </summary>
        public int GetLastRowInRange(Range range)
        {
            int lastRowInRange = -1;
            using (_app.XlObject(() => range.Areas, out var areas))
            {
                if (areas.Count > 0)
                {
                    // Areas is 1-indexed, so Count addresses the last area.
                    using (_app.XlObject(() => areas[areas.Count], out var lastRange))
                    {
                        lastRowInRange = ExcelUtilities.GetRowTuple(lastRange.get_AddressLocal(true, true))
                            .LastOrDefault()?.End ?? -1;
                    }
                }
            }
            return lastRowInRange;
        }

        /// <summary>
        /// Offset the given row by `offset` visible rows in a filtered data.
        /// </summary>
        /// <param name="row">The row index in excel (includes headers)</param>
        /// <param name="offset">The amount of visible rows to offset down or up</param>
        /// <returns>The number of the offset excel row, or -1 if it does not exist</returns>
        public int Offset(int row, int offset)
        {
            // A zero offset returns the row unchanged without touching Excel.
            int offsetRow = row;

            // Down
            if (offset > 0 && row >= 1 && row < ExcelConstants.XslxLastRowIndex &&
                    row + offset <= ExcelConstants.XslxLastRowIndex)
            {
                offsetRow = OffsetDown(row, offset);
            }

            else if (offset < 0 && row > 1 && row <= ExcelConstants.XslxLastRowIndex
                    && row + offset >= 1) {
                
                offsetRow = OffsetUp(row, -offset);
            }
            else if (offset != 0)
            {
                // This is reached for a nonzero offset whose target lies above row 1 or past the
                // last sheet row, or whose start row is out of range.
                return -1;
            }

            return offsetRow;
        }

        private int OffsetDown(int row, int offset)
        {
            // Start searching one row after the reference row, if the starting cell
            // has the same value (what is used as the cell reference), the distance
            // would always be zero
            var rowStart = row + 1;
            // offsetLeft counts how many visible rows still have to be passed. Each block
            // subtracts its visible count until the target falls inside a block.
            var offsetLeft = offset;
            // Take at least `_minStep` for efficiency, step increases if needed
            // This should only be used on reading from excel, since the support for
            // Hidden and Filtered was taken randomly, helping certain test-cases, and
            // doesn't really help the performance, so this just re-fetches the visible rows
            // again for the next `step` in the worst-case
            int step = Math.Max(_minStep, offset);

            // The loop stops after the sheet's last row even if visible rows are still owed, and
            // then returns -1.
            while (rowStart <= ExcelConstants.XslxLastRowIndex && offsetLeft > 0)
            {
                var rowEnd = rowStart + step;
                var rowEndActual = Math.Min(rowEnd, ExcelConstants.XslxLastRowIndex);
                var columnAdress = $"{_columnName}{rowStart}:{_columnName}{rowEndActual}";
                // The next block starts right after rowEnd, which was already included in this
                // block's address, so each row is read once.
                rowStart = rowEnd + 1;

                using (_app.XlObject(() => _app.CurrentWorksheet.Range[columnAdress], out var fullColumn))
                using (_app.XlObject(() => fullColumn.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible), out var visibleRows))
                {
                    if (visibleRows != null)    // Null when all rows are hidden/filtered
                    {
                        var visibleRanges = GetVisibleRowRangesForSingleColumn(visibleRows);
                        var visibleRowsCount = visibleRanges.Sum(ra => ra.End - ra.Start + 1);
                        // offsetLeft is 1-based, so the 0-based visible index is offsetLeft - 1.
                        // Example: offset 1 gives the first visible row after the start.
                        if (visibleRowsCount > 0 && offsetLeft <= visibleRowsCount)
                            return GetRowFromAddressList(offsetLeft - 1, visibleRanges);

                        offsetLeft -= visibleRowsCount;
                    }
                }
            }

            // Should not ever reach here.
            // We already validate the offset at the start, so the (visible) row index is
            // never out of bounds.
            return -1;
        }

        private int OffsetUp(int row, int offset)
        {
            // Start searching one row where the current row is (offset by 1)
            var rowEnd = row - 1;
            // Blocks are walked upward from rowEnd, and the target is the offsetLeft-th visible
            // row counted from the bottom of a block.
            var offsetLeft = offset;
            // See the comment in OffsetDown
            int step = Math.Max(_minStep, offset);

            // The row-2 case is settled before any block is read, from row 1's Hidden flag
            // rather than a visible-cells read.
            if (OffsetUpSpecialCase(row, offset, out var offsetedRow))
                return offsetedRow;
            while (rowEnd >= 1 && offsetLeft > 0)
            {
                // The lower bound is clamped to row 1, so rowStartActual always equals rowStart
                // here.
                var rowStart = Math.Max(rowEnd - step, 1);
                int rowStartActual = Math.Max(rowStart, 1);
                var columnAdress = $"{_columnName}{rowStartActual}:{_columnName}{rowEnd}";
                // The next block ends just above this block's start row, so each row is read
                // by one block.
                rowEnd = rowStart - 1;

                using (_app.XlObject(() => _app.CurrentWorksheet.Range[columnAdress], out var fullColumn))
                using (_app.XlObject(() => fullColumn.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible), out var visibleRows))
                {
                    if (visibleRows != null)    // Null when all rows are hidden/filtered
                    {
                        var visibleRanges = GetVisibleRowRangesForSingleColumn(visibleRows);
                        var visibleRowsCount = visibleRanges.Sum(ra => ra.End - ra.Start + 1);
                        if (visibleRowsCount > 0 && offsetLeft <= visibleRowsCount)
                            return GetRowFromAddressList(visibleRowsCount - offsetLeft, visibleRanges);

                        offsetLeft -= visibleRowsCount;
                    }
                }
            }

            // Zero, not -1, is returned when no visible row is found above, which matches the
            // special case's "no row" value.
            return 0;
        }

        /// <summary>
        /// There are few special cases to handle when offseting up,
        /// to handle the case where the file is loaded in Excel (whether it be showing
        /// the worksheet or just background loading) and the Activate() is called from code.<br/>
        /// This method sets out the value as needed, and should be used in the main loop as:<br/>
        /// `if (OffsetUpSpecialCase(row, offset, out var offsetedRow)) return offsetedRow;`<br/>
        /// This should only be called once at the start of the loop.
        /// </summary>
        /// <param name="row">Where to offset from</param>
        /// <param name="offset">Amount of rows to offset (up)</param>
        /// <param name="offsetedRow">The final output value for the specified edge cases</param>
        /// <returns>True if handled, False if not handled (no output should be taken in that case)</returns>
        private bool OffsetUpSpecialCase(int row, int offset, out int offsetedRow)
        {
            // 0 means no row above is visible.
            offsetedRow = 0;
            bool handled = false;

            // Try moving up by one row from the second row
            // This can happen when *the workbook has just been opened*
            // If the first row (and following) rows are visible, this
            // edge case is not present.
            // Although tests suggest the file *needs to be opened using background load*,
            // it could happen normally too, but very rarely (for now, tests can't run
            // on normal opening and there is no background loading on other targets)
            if (row == 2)
            {
                handled = true;
                // Any offset above 1 from row 2 goes past row 1, so it yields 0.
                if (offset == 1)
                {
                    var cellAddress = $"{_columnName}{1}:{_columnName}{1}";
                    using (_app.XlObject(() => _app.CurrentWorksheet.Range[cellAddress], out var singleCell))
                    using (_app.XlObject(() => singleCell.EntireRow, out var firstRow))
                    {
                        // Only the Hidden flag of row 1 decides the answer. The row is not read
                        // through the visible-cells query.
                        if (firstRow.Hidden)
                            offsetedRow = 0;
                        else
                            offsetedRow = 1;
                    }
                }
                else
                    offsetedRow = 0;
            }

            return handled;
        }
    }
}
