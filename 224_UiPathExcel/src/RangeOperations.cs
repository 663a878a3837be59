/*
 * Answers questions about cell ranges on an Excel worksheet through COM interop: whether a range
 * is empty or a row visible, where a header row sits and which row a write should target, the
 * first and last data rows of a column, used-range bounds, and cell types taken from data
 * validation. Most public methods call SetSheet on the shared _app first and then resolve
 * addresses against _app.CurrentWorksheet, so the sheet chosen by one call is the one later
 * helpers such as IsRangeEmpty and CountValuesInRange read. Navigation relies on Range.End jumps,
 * the Ctrl+arrow moves, with IsRangeEmpty as the emptiness test under the header and margin
 * searches. Every COM object fetched is either held in a using-scoped handle from XlObject,
 * XlRange or DisposeWithReleaseComObject, or released by hand with Marshal.ReleaseComObject in the
 * row-walking loops.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using UiPath.Excel.Helpers;
using UiPath.Excel.Windows.Helpers.Interop;
using UiPath.Excel.Contract;
using Range = Microsoft.Office.Interop.Excel.Range;
// ReSharper disable LoopCanBePartlyConvertedToQuery
// ReSharper disable ClassCanBeSealed.Global

namespace UiPath.Excel
{
    internal partial class RangeOperations : IRangeOperations
    {
        /// <summary>
        /// Shared workbook application; its CurrentWorksheet is the sheet every address in this
        /// class is resolved against, so SetSheet here changes what later calls see.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;
        /// <summary>
        /// Used only by IsRangeRowVisible; the constructor stores it without a null check, unlike
        /// the workbook application.
        /// </summary>
        private readonly ExcelActionExecutor _executor;

        /// <summary>
        /// Requires a workbook application; the executor is optional at construction time but must
        /// be set before IsRangeRowVisible is called.
        /// </summary>
        public RangeOperations(ExtendedWorkbookApplication workbookApplication, ExcelActionExecutor executor)
        {
            _app = workbookApplication ?? throw new ArgumentNullException(nameof(workbookApplication));
            _executor = executor;
        }

        /// <summary>
        /// The executor resolves the sheet and address and hands over the target range; the result
        /// is true unless the Hidden flag on that range's entire row is set.
        /// </summary>
        public bool IsRangeRowVisible(string workSheet, string singleRowAddress)
        {
            return _executor.ExecuteForCurrentWorkbook(targetRange =>
                {
                    using var _ = _app.XlObject(() => targetRange.EntireRow, out var range);

                    return !range.Hidden;
                }, workSheet, singleRowAddress);
        }

        /// <summary>
        /// Reads the current worksheet without calling SetSheet, so callers must have selected the
        /// sheet first. Cells outside UsedRange are empty by definition, so only the intersection
        /// is inspected. Cells are then sorted into blanks and formulas; any cell in neither group
        /// is a constant, which means data. Example: intersection A1:A4 with 5 in A1 gives 4 cells,
        /// 3 blanks and 0 formulas, and 4 &gt; 3 returns false. If A1 instead holds a formula
        /// returning "", the counts match and the formula values decide.
        /// </summary>
        public bool IsRangeEmpty(string rangeAddress)
        {
            using var _ = _app.XlRange(() => _app.CurrentWorksheet.Range[rangeAddress], out var range, rangeAddress);

            using var __ = _app.XlRange(() => _app.CurrentWorksheet.UsedRange, out var usedRange);

            using var ___ = _app.XlRange(() =>
                        _app.ExcelApp.ComObj.Intersect(usedRange, range), out var intersectRange);

            // No overlap with the used range means nothing in the address can hold a value.
            if (intersectRange == null)
                return true;

            using var ____ = _app.XlRange(() => intersectRange.Cells, out var middle);

            // A single cell is judged directly by its text, with whitespace-only text counted as
            // empty, because the blank and formula counting below is written for multi-cell
            // ranges.
            if (IsSingleCell(intersectRange, out var isEmpty))
                return isEmpty;

            // A null result from either special-cells lookup is counted as zero cells by the
            // null-coalescing lines below.
            using var _____ = _app.XlRange(() => intersectRange.GetSpecialCellsOrNull(XlCellType.xlCellTypeBlanks), out var mid);

            using var ______ = _app.XlRange(() => intersectRange.GetSpecialCellsOrNull(XlCellType.xlCellTypeFormulas), out var midd);

            var blanksCount = mid?.Count ?? 0;

            var formulasCount = midd?.Count ?? 0;

            // More cells than blanks plus formulas means at least one constant value is present.
            if (middle.Count > formulasCount + blanksCount)
                return false;

            // The blank count from special cells is not relied on when merged cells are involved,
            // so it is recounted by reading the value of every cell in the intersection, or the
            // first cell of its merge area.
            if (HasMergedCells(mid))
                blanksCount = CountBlankCellsByCheckingForEmptyValues(intersectRange);

            // Same constant-value test as above, repeated with the recounted blanks.
            if (middle.Count > formulasCount + blanksCount)
                return false;

            // No formula cells and no constants left means every cell is blank.
            if (midd == null)
                return true;

            // Formula cells only count as data when one of them evaluates to a non-empty value
            // that is not an error.
            return HasEmptyCellsOrFormulaErrors(midd);
        }

        /// <summary>
        /// Returns a (first, last) pair of sheet row numbers for data in the given column address,
        /// with -1, or 0 for the FirstEmptyRow configuration, when a bound is not found.
        /// visibleOnly chooses the variant that skips hidden rows.
        /// </summary>
        public (int firstVisible, int lastVisible) GetFirstLastRowIndex(string worksheet, string singleColumnAddress, int giveUpAfterRows,
            int firstRowOffset, int lastRowOffset, bool visibleOnly, LastRowConfiguration lastRowConfig)
        {
            // Selects the sheet so the address and every helper below resolve against it.
            _app.SetSheet(worksheet);
            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[singleColumnAddress], out var range);

            (int first, int last) val;
            if (visibleOnly)
            {
                val = GetFirstLastRowIndexForFilteredData(range, giveUpAfterRows, firstRowOffset, lastRowOffset,
                    lastRowConfig);
            }
            else
            {
                val = GetFirstLastRowIndexForUnFilteredData(range, giveUpAfterRows, firstRowOffset, lastRowOffset,
                    lastRowConfig);
            }

            return (val.first, val.last);
        }

        /// <summary>
        /// Searches upward from the given row for the topmost row, reachable through contiguous
        /// data, in which every column of the range holds a value. Example: for B5:D5 with values
        /// in B2:D5 and row 1 empty, the search returns 2 and the result is "B2:D2". It returns
        /// null when the starting row is empty.
        /// </summary>
        public string FindHeaderRowAddress(string worksheet, string singleRowAddress)
        {
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[singleRowAddress], out var range);

            var topRow = FindMarginRowIndex(range, true, true);

            // FindMarginRowIndex returns -1 when the starting row is empty.
            if (topRow <= 0)
                return null;

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column);
            // The header keeps exactly the column span of the given row, even when data extends
            // further left or right.
            var lastColumn = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column + range.ColumnsCount() - 1); // choose whole range as the headers columns

            return $"{columnLetter}{topRow}:{lastColumn}{topRow}";
        }

        /// <summary>
        /// Returns the header address of the data block that the single target cell belongs to,
        /// plus, through writeAddress, a one-cell "Sheet!A11:A11" style address where new data
        /// should go. Example: header A3:C3 with data in rows 4 to 10. For a filled target A5 the
        /// table bottom 10 lies below it, so writeAddress is A11. For an empty target A11 with A10
        /// filled, the header is found from A10, and because 10 is not below 11, writeAddress is
        /// A11.
        /// </summary>
        public string FindHeaderRowAddressFromSingleCell(string worksheet, string targetCellAdress, out string writeAddress)
        {
            writeAddress = null;
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[targetCellAdress], out var range);

            //First make sure that the provided address is a single cell
            if (range.RowsCount() > 1 || range.ColumnsCount() > 1)
            {
                // Multi-cell addresses are rejected before any search starts, because every step
                // below works from one row and one column.
                throw new ArgumentException($"Provided addresses is not a single cell: {worksheet}!{targetCellAdress}");
            }

            //Get the letter for the target range for future use
            var column = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column);

            // Header address found from the target cell or from the cell above it; null when no
            // header could be found.
            string headerAddress;
            // Row of the header found by GetHeaderAddressFromCell, compared below with the
            // target's row.
            int bottomRowIndex;

            //If the target cell is empty the app will look for data tables above it
            if (range.Value == null)
            {
                //If the cell is on the edge of the sheet we are not going to look for any data table above
                if (range.Row == 1)
                    return null;

                // check whether the cell right above the empty target cell is empty too
                var cellAboveAddress = $"{column}{range.Row - 1}";

                // An empty cell directly above an empty target means the target is not adjacent to
                // a block, so the search jumps upward to the nearest non-empty cell instead.
                if (IsRangeEmpty(cellAboveAddress))
                    return FindProximalTableStructureAboveCell(range, column, out writeAddress);

                // The cell right above holds data, so the empty target is treated as continuing
                // that block and the header is derived from the cell above.
                using (_app.XlObject(() => _app.CurrentWorksheet.Range[cellAboveAddress], out var cellAbove))
                {
                    headerAddress = GetHeaderAddressFromCell(cellAbove, out bottomRowIndex);
                }
            }
            else
            {
                //This will give me the attached header
                //Header address may be null if the cell is not attached to any data table
                headerAddress = GetHeaderAddressFromCell(range, out bottomRowIndex);
            }

            //Always check if the header is null first
            if (headerAddress == null)
                return null;

            //Now that the provided cell is attached to a header we need to get the margins of it
            using var __ = _app.XlRange(() => _app.CurrentWorksheet.Range[headerAddress], out var headerRange);

            // Searching downward from the header, and accepting any row with at least one value,
            // gives the last row of the block.
            var tableMargin = FindMarginRowIndex(headerRange, false, false);
            
            //Now we check if the provided cell (targetRange) is a header and not a table, in which case the next step will be skipped because there is no need to evaluate the header, which in this case is the receiving cell.
            if (range.Row == bottomRowIndex || tableMargin > range.Row)
            {
                // If the tableMargin is -1 the row of the target cell is used as the margin
                if (tableMargin == -1)
                {
                    // A -1 means the header range tested empty, so the row after the target
                    // becomes the write row.
                    tableMargin = range.Row;
                }

                // The write row is the first row after the block's last row.
                tableMargin += 1;
                
                // The current sheet's name is used as the prefix here, not the worksheet argument.
                writeAddress = $"{_app.CurrentWorksheet.Name}!{column}{tableMargin}:{column}{tableMargin}";
            }
            else
            {
                // The target lies at or below the block's last row and is not on the header, so
                // the write goes to the target row itself.
                writeAddress = $"{_app.CurrentWorksheet.Name}!{column}{range.Row}:{column}{range.Row}";
            }
            // The header address is returned without a sheet prefix, unlike writeAddress.
            return headerAddress;
        }
        
        /// <summary>
        /// Used when an empty target has an empty cell directly above it. End(xlUp) lands on the
        /// nearest non-empty cell above in the same column, or on row 1, and the header is derived
        /// from there. Example: header A2:C2, data to row 6 with A6 empty but B6 filled, target A7.
        /// The jump lands on A5, the header is A2:C2, the block's bottom row 6 equals 7 - 1, so
        /// writeAddress is A7.
        /// </summary>
        private string FindProximalTableStructureAboveCell(Range targetCell, string targetCellColumn, out string writeAddress)
        {
            // Select cell and use CTRL + UP to jump to the closest table that is above the selection
            writeAddress = null;
            
            // End(xlUp) from the empty target skips over the blank run above it.
            using var _ = targetCell.End[XlDirection.xlUp].DisposeWithReleaseComObject(out var rangeAboveCell);

            // What might be the header of any table
            var getHeaderAddressFromCell = GetHeaderAddressFromCell(rangeAboveCell, out var headerRowIndex);

            //Always always always check if the header is null first
            if (getHeaderAddressFromCell == null)
                return null;
            // We determine if the table actually has rows above it or it only has the header row
            if (HasTableStructureAbove(getHeaderAddressFromCell, targetCell.Row, out var bottomRowIndex))
            {
                // The block ends on the row right above the target, so the target itself is the
                // next free row.
                writeAddress = $"{_app.CurrentWorksheet.Name}!{targetCellColumn}{targetCell.Row}:{targetCellColumn}{targetCell.Row}";

                return getHeaderAddressFromCell;
            }
            
            // same check as in FindHeaderRowAddressFromSingleCell
            if (targetCell.Row == headerRowIndex || bottomRowIndex > targetCell.Row)
            {
                // A -1 comes from an empty header range; the target row is then used so the write
                // row becomes the row after it.
                if (bottomRowIndex == -1)
                {
                    bottomRowIndex = targetCell.Row;
                }

                // The row after the block's last row is where data can be appended.
                bottomRowIndex++;
                writeAddress = $"{_app.CurrentWorksheet.Name}!{targetCellColumn}{bottomRowIndex}:{targetCellColumn}{bottomRowIndex}";

                return getHeaderAddressFromCell;
            }

            // A gap of one or more rows between the block and the target means the target is not
            // treated as part of that block.
            return null;
        }

        /// <summary>
        /// True when the block under the header, measured downward with any column holding a value,
        /// ends exactly one row above targetCellRow. bottomRowIndex is returned either way so the
        /// caller can reuse it.
        /// </summary>
        private bool HasTableStructureAbove(string headerAddress, int targetCellRow, out int bottomRowIndex)
        {
            using var _ = _app.XlRange(() => _app.CurrentWorksheet.Range[headerAddress], out var headerRange);

            bottomRowIndex = FindMarginRowIndex(headerRange, false, false);
            return bottomRowIndex == targetCellRow - 1;
        }

        /// <summary>
        /// A match requires the table's whole Range, meaning header, body and any totals row, to
        /// have the same absolute A1 address as the given range. A sub-range of a table does not
        /// match. The first matching table in ListObjects order wins, and null or empty arguments
        /// return false without touching the workbook.
        /// </summary>
        public bool IsRangeTable(string worksheet, string rangeAddress, out string tableName)
        {
            if (worksheet.IsNullOrEmpty() || rangeAddress.IsNullOrEmpty())
            {
                tableName = null;
                return false;
            }

            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[rangeAddress], out var range);

            using var ____ = _app.XlObject(() => _app.CurrentWorksheet.ListObjects, out var listObjects);

            // ListObjects is a COM collection and is indexed from 1.
            for (var i = 1; i <= listObjects.Count; ++i)
            {
                using var __ = _app.XlObject(() => listObjects[i], out var tableObj);

                using var ___ = _app.XlObject(() => tableObj?.Range, out var tableRange);

                // Addresses are compared as A1 strings with default absolute references, so
                // "$A$1:$C$5" matches only the exact same rectangle.
                if (range == null || tableRange?.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing] !=
                    range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing])
                {
                    continue;
                }

                tableName = tableObj?.Name;

                return true;
            }

            tableName = null;
            return false;
        }

        /// <summary>
        /// Walks the sheet's tables and only the top-left cell of the target is considered. A
        /// target on a header row returns that header and a write address below the body's last
        /// non-empty row. A target right under a header-only table returns the header narrowed to
        /// start at the target column. A target in the body, or on the padded area next to it,
        /// returns the header without setting writeAddress. The result is null when no table
        /// matches.
        /// </summary>
        public string FindTableHeaderRowAddressFromSingleCell(string worksheet, string targetCellAdress, out string writeAddress)
        {
            writeAddress = null;
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[targetCellAdress], out var range);
            using var _____ = _app.XlObject(() => _app.CurrentWorksheet.ListObjects, out var listObjects);
            
            var targetRangeAddress = range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
            // Only TopRow and LeftColIndex of the parsed target are compared below, so a
            // multi-cell target is matched by its top-left corner.
            var parsedTargetAddress = ExcelAddressParser.ParseRangeA1Address(targetRangeAddress);

            for (var i = 1; i <= listObjects.Count; ++i)
            {
                using var __ = _app.XlObject(() => listObjects[i], out var tableObj);

                // DataBodyRange is null for a table that has a header but no data rows; the
                // branches below depend on that.
                using var ___ = _app.XlObject(() => tableObj.DataBodyRange, out var tableRange);

                using var ____ = _app.XlObject(() => tableObj.HeaderRowRange, out var headersRange);

                // Tables whose header row is hidden have no HeaderRowRange and cannot be matched
                // here.
                if (headersRange == null)
                    continue;

                var headerRangeAddress = headersRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                var parsedHeaderAddress = ExcelAddressParser.ParseRangeA1Address(headerRangeAddress);

                // Targeted cell is inside of headers address
                if (parsedTargetAddress.TopRow == parsedHeaderAddress.TopRow
                    && parsedTargetAddress.LeftColIndex >= parsedHeaderAddress.LeftColIndex
                    && parsedTargetAddress.LeftColIndex <= parsedHeaderAddress.RightColIndex)
                {
                    // One-cell range in "B9:B9" form that later receives the sheet prefix.
                    string writeToRange;

                    // if the table has data rows
                    if (tableRange != null)
                    {
                        var parsedTableAddress = ExcelAddressParser.ParseRangeA1Address(tableRange.Address[Type.Missing, Type.Missing,
                            XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);

                        // Stays at the body's top row when every body row is empty, so the write
                        // then targets the first body row.
                        var rangeFirstRow = parsedTableAddress.TopRow;
                        var checkedColumnIndex = tableRange.Column;

                        // each checked row spans all the columns of the table
                        var checkedColumnLastIndex = tableRange.Column + tableRange.ColumnsCount() - 1;

                        // The rows handle is held only so it is disposed with this scope.
                        using var disposedRange = tableRange.Rows.DisposeWithReleaseComObject(out var rowsRange);
                        // Scans upward from the body's last row; the first row with any value
                        // among the table's columns fixes the write row right below it. Example:
                        // body B4:D10 with rows 9 and 10 empty gives a write address of B9.
                        for (var rowIndex = parsedTableAddress.BottomRow; rowIndex >= parsedTableAddress.TopRow; rowIndex--)
                        {
                            // Builds an R1C1 address spanning the table width on this row and
                            // converts it to A1 text for IsRangeEmpty.
                            var cellAddressToCheckString = ExcelAddressParser.ParseRangeR1C1Address($"R{rowIndex}C{checkedColumnIndex}" +
                                                                                                    $":R{rowIndex}C{checkedColumnLastIndex}").ToStringAddress();

                            // the write position is right below the last non empty row of the table
                            if (IsRangeEmpty(cellAddressToCheckString))
                                continue;
                            
                            rangeFirstRow = rowIndex + 1;
                            break;
                        }

                        // The write cell is always in the body's leftmost column, whatever column
                        // the target was in.
                        var writeToCell = $"{parsedTableAddress.LeftCol}{rangeFirstRow}";
                        writeToRange = $"{writeToCell}:{writeToCell}";
                    }
                    else
                    {
                        // With no body rows, the write goes to the row right under the header.
                        var writeToCell = $"{parsedHeaderAddress.LeftCol}{parsedHeaderAddress.BottomRow + 1}";
                        writeToRange = $"{writeToCell}:{writeToCell}";
                    }


                    // only the first cell is used as the write address
                    writeAddress = $"{worksheet}!{writeToRange}";

                    // The header address here is the one Excel reports, with absolute references
                    // and no sheet name.
                    return headerRangeAddress;
                }

                // Header-only tables are the only ones that match a target directly under the
                // header.
                if (tableRange == null)
                {
                    // if the table is just the header and the target range is right below the header
                    if (parsedTargetAddress.TopRow == parsedHeaderAddress.BottomRow + 1
                        && parsedTargetAddress.LeftColIndex >= parsedHeaderAddress.LeftColIndex
                        && parsedTargetAddress.LeftColIndex <= parsedHeaderAddress.RightColIndex)
                    {
                        // Spans from the target column to the header's right edge, so the write
                        // covers the remaining header columns on that row.
                        writeAddress = $"{worksheet}!{parsedTargetAddress.LeftCol}{parsedTargetAddress.TopRow}:" +
                                       $"{parsedHeaderAddress.RightCol}{parsedTargetAddress.TopRow}";

                        // The header is narrowed to start at the target's column, matching the
                        // write span above.
                        var headerTextValue = $"{parsedTargetAddress.LeftCol}{parsedHeaderAddress.TopRow}:" +
                                                    $"{parsedHeaderAddress.RightCol}{parsedHeaderAddress.BottomRow}";

                        // In this case, and in the body case below, the header text is built from
                        // parsed letters rather than taken from Excel.
                        return headerTextValue;
                    }

                    // if target address is below the non empty table.
                    continue;
                }

                // at this point tableRange cannot be null
                var bodyRangeAddress = tableRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];

                
                // Parsed body bounds are passed to TopLeftCornerInRange together with the padding
                // values 0 and 1.
                var parsedBodyRangeAddress = ExcelAddressParser.ParseRangeA1Address(bodyRangeAddress);

                // if the selected cell is below the header of a non empty table and show headers is selected
                // there's padding so that if a column falls out of sight on the right end of the screen
                // the excel range will still register is as being inside that range
                if (tableObj.ShowHeaders
                    && parsedTargetAddress.TopLeftCornerInRange(parsedBodyRangeAddress, 0, 1))
                {
                    // A target not in the body's first column gets a header trimmed to start at
                    // its own column.
                    if (parsedTargetAddress.LeftColIndex != parsedHeaderAddress.LeftColIndex)
                    {
                        var fullHeaderRangeText = $"{parsedTargetAddress.LeftCol}{parsedHeaderAddress.TopRow}:" +
                                 $"{parsedHeaderAddress.RightCol}{parsedHeaderAddress.BottomRow}";

                        return fullHeaderRangeText;
                    }

                    return headerRangeAddress;
                }

                // if the table has any rows, none of which are targeted we keep looping until we find our target table or the loop ends
            }

            // No table on the current sheet claimed the target, so writeAddress stays null as
            // well.
            return null;
        }

        /// <summary>
        /// Returns the column number of the first cell with data in the given row, or -1 when the
        /// row holds nothing. It starts from column A and uses End(xlToRight). Example: row 5 with
        /// data starting at D gives 4.
        /// </summary>
        public int FindColumnIndexWithDataFromRow(string worksheet, int rowNumber)
        {
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"A{rowNumber}:A{rowNumber}"], out var range);
            
            // Data already in column A ends the search at column 1.
            if (range.Value != null)
            {
                return range.Column;
            }

            // From an empty A cell, End(xlToRight) lands on the first filled cell; when the row is
            // empty it lands on the last column, and the helper then falls back to column 1.
            var firstEmptyCellColumnIndex = FindRightMarginColIndex(range);

            if (firstEmptyCellColumnIndex <= 0)
            {
                return firstEmptyCellColumnIndex;
            }

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(firstEmptyCellColumnIndex);
            
            using var ___ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{rowNumber}:{columnLetter}{rowNumber}"], out var nextEmptyCell);

            // Re-reads the found cell, because the fallback column 1 is empty and must yield -1.
            return nextEmptyCell.Value != null ? firstEmptyCellColumnIndex : -1;
        }

        /// <summary>
        /// Mirror of FindColumnIndexWithDataFromRow that starts at the sheet's last column and
        /// jumps left, returning the last column with data in the row or -1.
        /// </summary>
        public int FindLastColumnIndexWithDataFromRow(string worksheet, int rowNumber)
        {
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{ExcelConstants.XslxMaxColumnName}{rowNumber}:{ExcelConstants.XslxMaxColumnName}{rowNumber}"], out var range);

            if (range.Value != null)
            {
                return range.Column;
            }

            var firstEmptyCellColumnIndex = FindLeftMarginColIndex(range);

            if (firstEmptyCellColumnIndex <= 0)
            {
                return firstEmptyCellColumnIndex;
            }

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(firstEmptyCellColumnIndex);

            using var ___ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{rowNumber}:{columnLetter}{rowNumber}"], out var nextEmptyCell);

            return nextEmptyCell.Value != null ? firstEmptyCellColumnIndex : -1;
        }

        /// <summary>
        /// Returns the row number of the first filled cell in the given 1-based column, starting at
        /// row 1 and jumping down, or -1 when the column is empty.
        /// </summary>
        public int FindRowIndexWithDataFromColumn(string worksheet, int columnIndex)
        {
            _app.SetSheet(worksheet);

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{1}:{columnLetter}{1}"], out var range);

            if (range.Value != null)
            {
                return range.Row;
            }

            var firstEmptyCellRowIndex = FindDownMarginRowIndex(range);

            if (firstEmptyCellRowIndex <= 0)
            {
                return firstEmptyCellRowIndex;
            }

            using var ___ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{firstEmptyCellRowIndex}:{columnLetter}{firstEmptyCellRowIndex}"], out var nextEmptyCell);

            return nextEmptyCell.Value != null ? firstEmptyCellRowIndex : -1;
        }

        /// <summary>
        /// Mirror of FindRowIndexWithDataFromColumn that starts at row 1048576, the last row of an
        /// .xlsx sheet, and jumps up, giving the last filled row or -1.
        /// </summary>
        public int FindLastRowIndexWithDataFromColumn(string worksheet, int columnIndex)
        {
            _app.SetSheet(worksheet);

            var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{1048576}:{columnLetter}{1048576}"], out var range);

            if (range.Value != null)
            {
                return range.Row;
            }

            var firstEmptyCellRowIndex = FindUpMarginRowIndex(range);

            if (firstEmptyCellRowIndex <= 0)
            {
                return firstEmptyCellRowIndex;
            }

            using var ___ = _app.XlObject(() => _app.CurrentWorksheet.Range[$"{columnLetter}{firstEmptyCellRowIndex}:{columnLetter}{firstEmptyCellRowIndex}"], out var nextEmptyCell);

            return nextEmptyCell.Value != null ? firstEmptyCellRowIndex : -1;
        }

        /// <summary>
        /// Gives the bottom-right corner of UsedRange as a column letter and a row number. Example:
        /// UsedRange C3:F10 gives column 3 + 4 - 1 = 6, which is "F", and row 8 + (3 - 1) = 10. A
        /// null letter is returned as "".
        /// </summary>
        public (string columnName, int rowNumber) FindUsedRangeExtendedBottomRightMargins(string worksheet)
        {
            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.UsedRange, out var usedRange);

            return (ExcelUtilities.ConvertColumnIndexToColumnLetter(usedRange.Column + usedRange.ColumnsCount() - 1) ?? "", 
                usedRange.RowsCount() + (usedRange.Row - 1));
        }

        /// <summary>
        /// Builds a rows by columns grid starting at firstCell's top-left and maps each cell's data
        /// validation to a CellTypeWrapper, with null where no supported rule is found. Example:
        /// firstCell "B2", rows 2 and columns 3 cover B2:D3, and result[1][2] describes D3. The
        /// sheet is looked up by name here instead of through SetSheet.
        /// </summary>
        public CellTypeWrapper[][] GetCellTypes(string sheetName, string firstCell, int rows, int columns)
        {
            // A "Sheet!" prefix is removed so the address resolves on the worksheet looked up by
            // name.
            firstCell = ExcelUtilities.StripSheetIdentifierIfNeeded(firstCell);

            using var _ = _app.XlObject(() => _app.GetSheetByNameOrThrow(sheetName), out var worksheet);

            using var __ = _app.XlRange(() => worksheet.Range[firstCell], out var firstRange);

            var firstColumn = firstRange.Column;
            var lastColumn = firstColumn + columns - 1;
            var firstRow = firstRange.Row;
            var lastRow = firstRow + rows - 1;

            var firstChar = ExcelUtilities.ConvertColumnIndexToColumnLetter(firstColumn);
            var lastChar = ExcelUtilities.ConvertColumnIndexToColumnLetter(lastColumn);

            var targetRangeAddress = $"{firstChar}{firstRow}:{lastChar}{lastRow}";

            using var ___ = _app.XlRange(() => worksheet.Range[targetRangeAddress], out var targetRange);

            using var ____ = _app.XlRange(() => targetRange.Cells, out var targetCells);

            var result = new CellTypeWrapper[rows][];

            for (var i = 0; i < rows; i++)
            {
                result[i] = new CellTypeWrapper[columns];

                for (var j = 0; j < columns; j++)
                {
                    // Cells are indexed from 1 on the COM side, so the zero-based loop indices are
                    // shifted by one.
                    using var _____ = _app.XlRange(() => targetCells[i + 1, j + 1], out var currentCell);

                    result[i][j] = GetCellTypeFromValidation(worksheet, currentCell);
                }
            }

            return result;
        }

        /// <summary>
        /// Same table matching as FindTableHeaderRowAddressFromSingleCell, reduced to a yes or no
        /// answer. The target counts as inside when its top-left cell is on a header row, directly
        /// under a header-only table, or within a table body or the row right under it. isOnHeader
        /// is set only in the header case.
        /// </summary>
        public bool IsRangeInsideTable(string worksheet, string rangeAddress, out bool isOnHeader)
        {
            isOnHeader = false;

            _app.SetSheet(worksheet);

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[rangeAddress], out var range);

            using var _____ = _app.XlObject(() => _app.CurrentWorksheet.ListObjects, out var listObjects);

            var targetRangeAddress = range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
            var parsedTargetAddress = ExcelAddressParser.ParseRangeA1Address(targetRangeAddress);

            for (var i = 1; i <= listObjects.Count; ++i)
            {
                using var __ = _app.XlObject(() => listObjects[i], out var tableObj);
                using var ___ = _app.XlObject(() => tableObj.DataBodyRange, out var tableRange);
                using var ____ = _app.XlObject(() => tableObj.HeaderRowRange, out var headersRange);

                // Tables without a header row range are skipped entirely.
                if (headersRange == null)
                    continue;
                
                var headerRangeAddress = headersRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                var parsedHeaderAddress = ExcelAddressParser.ParseRangeA1Address(headerRangeAddress);

                // If the targeted cell is inside of header address
                if (parsedTargetAddress.TopRow == parsedHeaderAddress.TopRow
                    && parsedTargetAddress.LeftColIndex >= parsedHeaderAddress.LeftColIndex
                    && parsedTargetAddress.LeftColIndex <= parsedHeaderAddress.RightColIndex)
                {
                    isOnHeader = true;
                    return true;
                }

                // If the targeted cell is directly below the header and the table is empty
                if (tableRange == null)
                {
                    // A header-only table also claims the row just below its header, where the
                    // first data row would go.
                    if (parsedTargetAddress.TopRow == parsedHeaderAddress.BottomRow + 1
                        && parsedTargetAddress.LeftColIndex >= parsedHeaderAddress.LeftColIndex
                        && parsedTargetAddress.LeftColIndex <= parsedHeaderAddress.RightColIndex)
                    {
                        return true;
                    }

                    // if target address is outside of the table header.
                    continue;
                }

                // at this point tableRange cannot be null
                var bodyRangeAddress = tableRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];


                // The body check below widens the bottom by one row so the append row counts as
                // inside.
                var parsedBodyRangeAddress = ExcelAddressParser.ParseRangeA1Address(bodyRangeAddress);

                // if the selected cell is inside the table body or on the row right below it and show headers is selected
                if (tableObj.ShowHeaders
                    && parsedTargetAddress.LeftColIndex >= parsedBodyRangeAddress.LeftColIndex
                    && parsedTargetAddress.LeftColIndex <= parsedBodyRangeAddress.RightColIndex
                    && parsedTargetAddress.TopRow >= parsedBodyRangeAddress.TopRow
                    && parsedTargetAddress.TopRow <= parsedBodyRangeAddress.BottomRow + 1)
                {
                    return true;
                }

                // if the table has any rows, none of which are targeted we keep looping until we find our target table or the loop ends
            }

            return false;
        }

        /// <summary>
        /// Finds the header of the block whose last row starts at bottomLeftCell. The last row's
        /// right edge comes from End(xlToRight), then the search goes upward for the top row where
        /// every column has a value. That row is accepted as a header only if it is visible and has
        /// no empty cells; otherwise the next row down is tried, up to 5 rows. Example:
        /// bottomLeftCell A10 in a block A3:C10 gives "A3:C3" and headerRowIndex 3. headerRowIndex
        /// ends on the last row tried, even when null is returned.
        /// </summary>
        private string GetHeaderAddressFromCell(Range bottomLeftCell, out int headerRowIndex)
        {
            // First, get the right most column index of the last non-empty row
            var rightMostColumn = FindRightMarginColIndex(bottomLeftCell);

            var lastRowLeftCellAddress = ExcelUtilities.ConvertColumnIndexToColumnLetter(bottomLeftCell.Column);
            var lastRowRightCellAddress = ExcelUtilities.ConvertColumnIndexToColumnLetter(rightMostColumn);

            var lastRowAddress = $"{lastRowLeftCellAddress}{bottomLeftCell.Row}:{lastRowRightCellAddress}{bottomLeftCell.Row}";

            string headerAddress = null;

            using var _ = _app.XlObject(() => _app.CurrentWorksheet.Range[lastRowAddress], out var lastRowRange);

            // Second, get the row index of the top most cell of the header row 
            headerRowIndex = FindMarginRowIndex(lastRowRange, true, true);

            // An empty last row, which makes FindMarginRowIndex return -1, means there is no block
            // to take a header from.
            if (headerRowIndex <= 0)
                return null;

            // get the address of the header by finding the adjacent columns from the right for the 
            // first table row not containing empty cells (max 5 attempts)

            var gotHeader = false;
            // Counts rows tried; once more than 5 rows have been rejected the loop ends with
            // headerAddress still null.
            var attempts = 1;

            while (!gotHeader && attempts <= 5)
            {
                var leftHeaderCellAddress = $"{lastRowLeftCellAddress}{headerRowIndex}";

                // Third, get the column index of the right most cell of the header row
                using var __ = _app.XlObject(() => _app.CurrentWorksheet.Range[leftHeaderCellAddress], out var headerRow);

                // Each candidate row gets its own right edge, which can differ from the last
                // row's.
                var headerRowRightmostColIndex = FindRightMarginColIndex(headerRow);

                if (headerRowRightmostColIndex <= 0)
                    return null;

                var headerRowRightmostCellLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(headerRowRightmostColIndex);
                headerAddress = $"{leftHeaderCellAddress}:{headerRowRightmostCellLetter}{headerRowIndex}";

                // An entirely empty candidate row ends the search, because moving further down
                // would leave the block's top.
                if (IsRangeEmpty(headerAddress))
                    return null;

                using var ___ = _app.XlObject(() => _app.CurrentWorksheet.Range[headerAddress], out var headerRange);

                // if the header row is hidden or has empty cells, try the next row
                if (headerRange.Height == 0 || HasEmptyTextStringCells(headerRange))
                {
                    // A zero-height row, for example one hidden by a filter, or a row with gaps is
                    // not treated as the header, so the next row down is tried.
                    attempts++;
                    headerRowIndex += 1;
                    headerAddress = null;
                    continue;
                }

                gotHeader = true;
            }

            return headerAddress;
        }

        /// <summary>
        /// MergeCells is true when the whole range is merged and DBNull when only part of it is; a
        /// null range counts as not merged.
        /// </summary>
        private static bool HasMergedCells(Range blanksRange)
        {
            return blanksRange is {MergeCells: true} || blanksRange?.MergeCells == DBNull.Value;
        }

        /// <summary>
        /// Counts cells whose value is null or "", reading a merged cell's value from the first
        /// cell of its merge area. Example: a merged A1:A3 with "x" in A1 adds no blanks for any of
        /// its three cells. A null range counts as 0.
        /// </summary>
        private int CountBlankCellsByCheckingForEmptyValues(Range rangeToCheck)
        {
            if (rangeToCheck == null)
                return 0;

            var emptyCellsCount = 0;

            for (var i = 1; i <= rangeToCheck.CountLarge; i++)
            {
                using var _ = _app.XlRange(() => rangeToCheck.Cells[i], out var cell);

                // Only a plain false means the cell is not merged; true or DBNull falls through to
                // the merge-area lookup.
                if (cell.MergeCells is bool isMerged && !isMerged)
                {
                    if (cell?.Value2 == null || cell.Value2?.ToString() == string.Empty)
                        emptyCellsCount++;

                    continue;
                }

                // merged cells keep their value in the first cell of the merge area
                using var __ = _app.XlRange(() => cell.MergeArea, out var mergeArea);
                // The first cell of the merge area is where Excel stores the merged value.
                using var ___ = _app.XlRange(() => mergeArea.Cells[1], out var firstMergedCell);

                if (firstMergedCell?.Value2 == null || firstMergedCell.Value2?.ToString() == string.Empty)
                    emptyCellsCount++;
            }

            return emptyCellsCount;
        }

        /// <summary>
        /// Returns true only when every formula cell yields null, "" or an error value, so such
        /// formulas are not treated as data. The first formula with a real value returns false.
        /// </summary>
        private bool HasEmptyCellsOrFormulaErrors(Range formulasRange)
        {
            for (var i = 1; i <= formulasRange.CountLarge; i++)
            {
                using var _ = _app.XlRange(() => formulasRange.Cells[i], out var cell);

                // a formula cell holding a non empty value that is not an error means the range has data
                if (cell?.Value2 != null && cell.Value2?.ToString() != string.Empty && !CellErrorHelper.IsCellError(cell.Value2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True at the first cell whose value is null or ""; unlike IsSingleCell, a whitespace-only
        /// string counts as filled here.
        /// </summary>
        private bool HasEmptyTextStringCells(Range rangeToCheck)
        {
            for (var i = 1; i <= rangeToCheck.CountLarge; i++)
            {
                using var _ = _app.XlRange(() => rangeToCheck.Cells[i], out var cell);

                if (cell?.Value2 == null || cell.Value2?.ToString() == string.Empty)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the range has exactly one cell, and only then is isEmpty computed, with
        /// whitespace-only text treated as empty. A null cells object or a larger range returns
        /// false with isEmpty false.
        /// </summary>
        private bool IsSingleCell(Range intersectRange, out bool isEmpty)
        {
            isEmpty = false;
            using var _ = _app.XlRange(() => intersectRange.Cells, out var cells);

            if (cells?.CountLarge == 1)
            {
                isEmpty = string.IsNullOrWhiteSpace(cells.Value2?.ToString());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first row of the range's column that has data, from the range's top row, moved
        /// down by offset. Gives up (-1) when the blank run below the top is longer than
        /// giveUpAfterRows, when the data starts below the range, or when the offset leaves the sheet.
        /// </summary>
        private int FindFirstDataRowIndex(Range range, int offset, int giveUpAfterRows, bool filtered)
        {
            // Column letter used to build the helper that counts and offsets over visible rows
            // only.
            var rangeColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column);
            var filteredHelper = filtered ? new FilteredDataHelper(_app, rangeColumnLetter) : null;
            // Without filtering, the last row is simply the top row plus the row count minus 1.
            var lastRowInRange = filteredHelper?.GetLastRowInRange(range) ?? range.Row + range.RowsCount() - 1;
            var firstRowIndex = -1;

            // Released in the finally block below, even when reading its value throws.
            var firstCell = range.GetFirstCell();
            try
            {
                // A filled, visible first cell is the answer and no jump is needed.
                if (firstCell.Value2 != null && !(filtered && IsCellRowHidden(firstCell)))
                {
                    firstRowIndex = firstCell.Row;
                }
                else
                {
                    // End(xlDown) from an empty cell lands on the next filled cell below, or on
                    // the sheet's last row. Example: A1 empty and data from A5 gives a landing row
                    // of 5 and blankRows 3; with giveUpAfterRows 2 the result is -1.
                    using var _ = firstCell.End[XlDirection.xlDown].DisposeWithReleaseComObject(out var nextCell);
                    var blankRows = (filteredHelper?.GetDistance(firstCell.Row, nextCell.Row) ?? nextCell.Row - firstCell.Row) - 1;
                    // The jump must have moved, landed on a value inside the range, and crossed no
                    // more blank rows than allowed.
                    if (nextCell.Row != firstCell.Row && nextCell.Value2 != null && nextCell.Row <= lastRowInRange && blankRows <= giveUpAfterRows)
                    {
                        firstRowIndex = nextCell.Row;
                    }
                }
            }
            finally
            {
                Marshal.ReleaseComObject(firstCell);
            }

            if (firstRowIndex == -1)
                return -1;

            // The offset is counted in visible rows when filtering, otherwise in sheet rows.
            if (offset != 0)
                firstRowIndex = filteredHelper?.Offset(firstRowIndex, offset) ?? firstRowIndex + offset;

            // Offsets that move the row off the sheet are reported as not found.
            return firstRowIndex < 1 || firstRowIndex > ExcelConstants.XslxLastRowIndex ? -1 : firstRowIndex;
        }

        /// <summary>
        /// Walks down the column with End(xlDown) jumps from block edge to block edge and records
        /// the last filled cell reached. The walk stops when a blank gap is longer than
        /// giveUpAfterRows or when End no longer moves. Example: data in A1:A5 and A8:A9 with
        /// giveUpAfterRows 1 stops at the 2-row gap and gives 5; with 2 it continues and gives 9.
        /// </summary>
        private int FindLastDataRowIndex(Range range, int offset, int giveUpAfterRows, LastRowConfiguration lastRowConfig, bool filtered)
        {
            // The "not found" value, which is 0 for the FirstEmptyRow configuration and -1
            // otherwise; all failure exits return it.
            var wrongMarginRow = lastRowConfig == LastRowConfiguration.FirstEmptyRow ? 0 : -1;
            var rangeColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column);
            var filteredHelper = filtered ? new FilteredDataHelper(_app, rangeColumnLetter) : null;

            // With filtering, the helper reports the range's last row; a negative result means the
            // range cannot be walked.
            var lastRowInRange = filteredHelper?.GetLastRowInRange(range) ?? range.Row + range.RowsCount() - 1;

            if (lastRowInRange < 0)
            {
                return wrongMarginRow;
            }

            var firstCell = range.GetFirstCell();

            var lastRowIndex = wrongMarginRow;

            // firstCell is replaced by each landing cell, so the loop advances one block edge per
            // pass.
            while (firstCell.Row <= lastRowInRange)
            {
                if (firstCell.Value2 != null)
                    lastRowIndex = firstCell.Row;

                // Released by hand on every path below because it either becomes the next
                // firstCell or is dropped.
                var nextRow = firstCell.End[XlDirection.xlDown];

                // the rows in visibleRow and nonEmpty are not contiguous, so we need to manually calculate the distance
                if (filtered && IsCellRowHidden(nextRow))
                {
                    // A landing cell on a hidden row is skipped by jumping once more.
                    var nextVisibleRow = nextRow.End[XlDirection.xlDown];
                    Marshal.ReleaseComObject(nextRow);
                    nextRow = nextVisibleRow;
                }

                // End did not move, so the column has no more cells in that direction.
                if (nextRow.Row == firstCell.Row)
                {
                    Marshal.ReleaseComObject(nextRow);
                    break;
                }

                // The row just above the landing cell, counted over visible rows when filtering,
                // tells whether the jump crossed a blank gap.
                var nextRowIndex = filteredHelper?.Offset(nextRow.Row, -1) ?? nextRow.Row - 1;
                var aboveCellAddress = $"{rangeColumnLetter}{nextRowIndex}";
                bool emptyBreak;

                using (_app.XlObject(() => _app.CurrentWorksheet.Range[aboveCellAddress], out var aboveCell))
                {
                    emptyBreak = aboveCell.Value2 == null;
                }

                // two empty cells found in a row in the column
                if (emptyBreak)
                {
                    // Gap length between the two cells; visible rows only when filtering.
                    var distance = filteredHelper?.GetDistance(firstCell.Row, nextRow.Row) ?? nextRow.Row - firstCell.Row;

                    // excel math
                    if (firstCell.Value2 != null)
                        distance--;

                    // Example: from A5 with value to A8, the distance is 8 - 5 - 1 = 2 blank rows;
                    // with giveUpAfterRows 1 the walk stops and A8 is not counted.
                    if (distance > giveUpAfterRows)
                    {
                        Marshal.ReleaseComObject(nextRow);
                        break;
                    }
                }
                else if (nextRow.Row > lastRowInRange)
                {
                    // Data runs past the end of the range, so the last row is capped at the
                    // range's last row.
                    lastRowIndex = lastRowInRange;
                }

                Marshal.ReleaseComObject(firstCell);
                firstCell = nextRow;
            }

            // Releases whichever cell the walk ended on, since the loop body only releases cells
            // it leaves.
            Marshal.ReleaseComObject(firstCell);

            // index in recording is different from excel
            if (lastRowConfig == LastRowConfiguration.FirstEmptyRow)
                offset--;

            //lastRowIndex is now cached to take the visible value as the hidden value sums the offset and creates mismatch.            
            if (lastRowIndex > wrongMarginRow && offset != 0)
                lastRowIndex = filteredHelper?.Offset(lastRowIndex, -offset) ?? lastRowIndex - offset;

            // Rows moved off the sheet by the offset are reported with the "not found" value.
            if (lastRowIndex < 1 || lastRowIndex > ExcelConstants.XslxLastRowIndex)
                return wrongMarginRow;

            return lastRowIndex;
        }

        /// <summary>
        /// Restricts the search to visible cells before finding bounds. A null range or a range
        /// with no visible cells returns (-1, -1) for both configurations.
        /// </summary>
        private (int FirstRowIndex, int LastRowIndex) GetFirstLastRowIndexForFilteredData(Range range, int giveUpAfterRows,
            int firstRowOffset, int lastRowOffset, LastRowConfiguration lastRowConfig)
        {
            var firstRow = -1;
            var lastRow = -1;

            if (range == null)
                return (firstRow, lastRow);

            // A single cell is handled first, because Excel's SpecialCells called on one cell
            // searches the sheet's used range instead of that cell.
            if (GetFirstLastRowIndexFilteredSingleCell(range, giveUpAfterRows, firstRowOffset, lastRowOffset,
                    lastRowConfig, out firstRow, out lastRow))
            {
                return (firstRow, lastRow);
            }

            // Only the visible cells of the range are passed on, so rows hidden by a filter are
            // not counted as data.
            using var _ = _app.XlObject(() => range.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible), out var onlyVisible);

            if (onlyVisible == null)
            {
                return (firstRow, lastRow);
            }

            firstRow = FindFirstDataRowIndex(onlyVisible, firstRowOffset, giveUpAfterRows, true);
            lastRow = FindLastDataRowIndex(onlyVisible, lastRowOffset, giveUpAfterRows, lastRowConfig, true);

            return (firstRow, lastRow);
        }

        /// <summary>
        /// Both bounds are searched over the range as is, with hidden rows counted like any other.
        /// </summary>
        private (int FirstRowIndex, int LastRowIndex) GetFirstLastRowIndexForUnFilteredData(Range range, int giveUpAfterRows,
            int firstRowOffset, int lastRowOffset, LastRowConfiguration lastRowConfig)
        {
            var firstRow = FindFirstDataRowIndex(range, firstRowOffset, giveUpAfterRows, false);
            var lastRow = FindLastDataRowIndex(range, lastRowOffset, giveUpAfterRows, lastRowConfig, false);

            return (firstRow, lastRow);
        }

        /// <summary>
        /// Returns true for any single-cell range, and only then are firstRow and lastRow
        /// meaningful. An empty or hidden single cell keeps the defaults of -1, and 0 or -1 for the
        /// last row depending on the configuration.
        /// </summary>
        private bool GetFirstLastRowIndexFilteredSingleCell(Range range, int giveUpAfterRows, int firstRowOffset,
            int lastRowOffset, LastRowConfiguration lastRowConfig, out int firstRow, out int lastRow)
        {
            firstRow = -1;
            lastRow = lastRowConfig == LastRowConfiguration.FirstEmptyRow ? 0 : -1;

            if (IsSingleCell(range, out var isEmpty))
            {
                if (!isEmpty && !IsCellRowHidden(range))
                {
                    firstRow = FindFirstDataRowIndex(range, firstRowOffset, giveUpAfterRows, true);
                    lastRow = FindLastDataRowIndex(range, lastRowOffset, giveUpAfterRows, lastRowConfig, true);
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Reads Hidden from the cell's entire row, which also reflects rows hidden by a filter.
        /// </summary>
        private bool IsCellRowHidden(Range singleCell)
        {
            var hidden = false;

            using (_app.XlObject(() => singleCell.EntireRow, out var entireRow))
            {
                hidden = entireRow.Hidden;
            }

            return hidden;
        }

        /// <summary>
        /// End(xlToRight) lands on the next filled cell to the right, or the far edge of the sheet.
        /// Only a filled landing cell counts; otherwise the start column is returned. Example: A1
        /// empty and D1 filled gives 4.
        /// </summary>
        private int FindRightMarginColIndex(Range singleCellRange)
        {
            using var _ = singleCellRange.End[XlDirection.xlToRight].DisposeWithReleaseComObject(out var rangeAtRight);
            
            if (rangeAtRight.Value != null)
            {
                return rangeAtRight.Column;
            }

            return singleCellRange.Column;
        }

        /// <summary>
        /// Leftward mirror of FindRightMarginColIndex, falling back to the start column when the
        /// landing cell is empty.
        /// </summary>
        private int FindLeftMarginColIndex(Range singleCellRange)
        {
            using var _ = singleCellRange.End[XlDirection.xlToLeft].DisposeWithReleaseComObject(out var rangeAtLeft);

            if (rangeAtLeft.Value != null)
            {
                return rangeAtLeft.Column;
            }

            return singleCellRange.Column;
        }

        /// <summary>
        /// Downward mirror, falling back to the start row when no filled cell is reached.
        /// </summary>
        private int FindDownMarginRowIndex(Range singleCellRange)
        {
            using var _ = singleCellRange.End[XlDirection.xlDown].DisposeWithReleaseComObject(out var rangeBelow);

            if (rangeBelow.Value != null)
            {
                return rangeBelow.Row;
            }

            return singleCellRange.Row;
        }

        /// <summary>
        /// Upward mirror, falling back to the start row when no filled cell is reached.
        /// </summary>
        private int FindUpMarginRowIndex(Range singleCellRange)
        {
            using var _ = singleCellRange.End[XlDirection.xlUp].DisposeWithReleaseComObject(out var rangeAbove);

            if (rangeAbove.Value != null)
            {
                return rangeAbove.Row;
            }

            return singleCellRange.Row;
        }

        /// <summary>
        /// Cells on row 1 or the last sheet row cannot be jumped past, so the margin search does
        /// not queue them again.
        /// </summary>
        bool IsCellOnEdgeOfSheet(Range cell)
        {
            return (cell.Row == 1 || cell.Row == ExcelConstants.XslxLastRowIndex);
        }

        /// <summary>
        /// Finds the furthest row from the given single row, upward or downward, that is reachable
        /// through data in any of its columns. A breadth-first queue holds one cell per column and
        /// then each landing cell. A row is accepted only if it lies further out and has values in
        /// every column when allColumnsShouldHaveValues is set, or in any column otherwise. The
        /// result is -1 for an empty starting row and the starting row itself when nothing further
        /// qualifies.
        /// </summary>
        private int FindMarginRowIndex(Range singleRowRange, bool searchAbove, bool allColumnsShouldHaveValues)
        {
            var noOfColumnsToAnalyze = singleRowRange.ColumnsCount();
            var firstColumn = ExcelUtilities.ConvertColumnIndexToColumnLetter(singleRowRange.Column);
            var lastColumn = ExcelUtilities.ConvertColumnIndexToColumnLetter(singleRowRange.Column + noOfColumnsToAnalyze - 1);

            // An empty starting row has no data to follow in either direction.
            if (IsRangeEmpty(singleRowRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]))
                return -1;

            // if we have one cell wide header on the first row, return 1 without the cost of firing up the queue
            if (searchAbove && singleRowRange.Row == 1)
                return singleRowRange.Row;

            // if we have one cell wide fixed row on the last row, return XlsxLastRowIndex without the cost of firing up the queue
            if (!searchAbove && singleRowRange.Row == ExcelConstants.XslxLastRowIndex)
                return singleRowRange.Row;

            // -1 until a row is accepted, so the first candidate is always checked.
            var marginRow = -1;

            // The direction test lets one comparison serve both searches: smaller rows win above
            // and larger rows win below.
            void SetNewRowIfValid(int newMargin)
            {
                // shortcut for getting around switching/comparing for above/below flows
                if (marginRow == -1 ||
                    ((searchAbove && newMargin < marginRow) || (!searchAbove && newMargin > marginRow)))
                {
                    // Counts filled cells on the candidate row across the full column span of the
                    // starting row.
                    var currentCellCountValues = CountValuesInRange($"{firstColumn}{newMargin}:{lastColumn}{newMargin}");

                    // In full-row mode, a row with a value in every analysed column is accepted.
                    if (allColumnsShouldHaveValues && currentCellCountValues == noOfColumnsToAnalyze)
                    {
                        marginRow = newMargin;
                        return;
                    }

                    if (!allColumnsShouldHaveValues && currentCellCountValues > 0)
                        marginRow = newMargin;
                }
            }

            // choose the directions in which to search for empty rows
            var direction = searchAbove ? XlDirection.xlUp : XlDirection.xlDown;

            // we need to query the spreadsheet only once for every (choose AnyRow/FullRow)-found empty row
            // also, a simple 1 cell enough-rows-plus-2-empty-row spanning table (every other setting matches marginRow to table) will take
            //   only 3 RTTs to solve STAS
            var cellsToAnalyze = new Queue<string>();

            // Each column of the starting row seeds the queue, so blocks that extend further in
            // one column are still followed.
            using var ____ = singleRowRange.Cells.DisposeWithReleaseComObject(out var startingCells);
            // get all the columns to start analyzing
            for (var i = 1; i <= noOfColumnsToAnalyze; i++)
            {
                using var _ = _app.XlRange(() => startingCells[i], out var currentCell);

                cellsToAnalyze.Enqueue(currentCell.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
            }

            // use breadth first search to try and find the furthest row possible in either direction
            while (cellsToAnalyze.Count > 0)
            {
                // Addresses are queued as A1 text and resolved again on each pass, so no COM range
                // is held across passes.
                var cellToAnalyze = cellsToAnalyze.Dequeue();

                // check contents of the empty row found and fork out if
                using var _ = _app.CurrentWorksheet.Range[cellToAnalyze].DisposeWithReleaseComObject(out var initialRange);
                // End(direction) moves to the edge of the current block or to the next filled cell
                // across a gap.
                using var __ = initialRange.End[direction].DisposeWithReleaseComObject(out var directionRange);

                // adjacent
                if (initialRange.Row + 1 == directionRange.Row)
                {
                    // Reaching the sheet's last row ends the whole search at that row.
                    if (directionRange.Row == ExcelConstants.XslxLastRowIndex)
                    {
                        return ExcelConstants.XslxLastRowIndex;
                    }

                    // Only the empty flag is needed; this tells whether the start cell is inside a
                    // block or just above one.
                    IsSingleCell(initialRange, out bool isEmpty);

                    // A filled start cell means the data continues, so the landing row is a
                    // candidate and the search goes on from there.
                    if (!isEmpty)
                    {
                        SetNewRowIfValid(directionRange.Row);

                        // add to queue unless the range reached the edge of the sheet
                        if (!IsCellOnEdgeOfSheet(directionRange))
                            cellsToAnalyze.Enqueue(
                                directionRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing,
                                    Type.Missing]);
                    }
                    else
                    {
                        // An empty start cell next to data means the block stops at the start row.
                        SetNewRowIfValid(initialRange.Row);
                    }

                    continue;
                }

                // First row strictly between the start cell and the landing cell.
                int firstToBeChecked;
                // Last row strictly between the start cell and the landing cell.
                int lastToBeChecked;

                if (searchAbove)
                {
                    firstToBeChecked = directionRange.Row + 1;
                    lastToBeChecked = initialRange.Row - 1;
                }
                else
                {
                    firstToBeChecked = initialRange.Row + 1;
                    lastToBeChecked = directionRange.Row - 1;
                }

                var parsedColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(initialRange.Column);
                // Example: searching above from B10 in a block B3:B10 lands on B3, and B4:B9 is
                // checked; it holds data, so row 3 becomes a candidate and B3 is queued.
                var addressToCheck = $"{parsedColumnLetter}{firstToBeChecked}:{parsedColumnLetter}{lastToBeChecked}";

                // test if the region between the initial cell and the found cell is empty
                if (IsRangeEmpty(addressToCheck))
                {
                    // if the found empty range is only one cell, the boundary is also found but for sure is only one
                    // iterate 1 cell only and optimize number of RTTs
                    if (firstToBeChecked == lastToBeChecked)
                    {
                        // A single blank row is bridged: the landing row is a candidate and the
                        // search continues from it.
                        SetNewRowIfValid(directionRange.Row);

                        // add to queue unless the range reached the edge of the sheet
                        if (!IsCellOnEdgeOfSheet(directionRange))
                            cellsToAnalyze.Enqueue(
                                directionRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing,
                                    Type.Missing]);
                    }
                    else
                    {
                        // A blank gap of two or more rows stops this branch at the start row.
                        SetNewRowIfValid(initialRange.Row);
                    }
                }
                else
                {
                    SetNewRowIfValid(directionRange.Row);

                    // The start cell was inside a block and the jump reached its edge, so the
                    // search continues from that edge.
                    if (!IsCellOnEdgeOfSheet(directionRange))
                        // add to queue if range doesn't go to the limit
                        cellsToAnalyze.Enqueue(
                            directionRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing,
                                Type.Missing]);
                }
            }

            if (marginRow == -1)
            {
                // No candidate was accepted, so the starting row is its own margin.
                marginRow = singleRowRange.Row;
            }

            return marginRow;
        }
        
        /// <summary>
        /// Counts filled cells as the total cell count minus the cells SpecialCells reports as
        /// blank; a single cell gives 1 or 0. Resolves against the current worksheet. When
        /// SpecialCells finds no blank cells it raises an error, and the catch then returns the
        /// full count.
        /// </summary>
        public long CountValuesInRange(string rangeAddress)
        {
            using var _ = _app.XlRange(() => _app.CurrentWorksheet.Range[rangeAddress], out var range);

            if (IsSingleCell(range, out var isEmpty))
                return ! isEmpty ? 1 : 0;

            try
            {
                using var __ = _app.XlObject(() => range.SpecialCells(XlCellType.xlCellTypeBlanks), out var emptyCells);

                var outerCount = range.CountLarge - emptyCells.CountLarge;

                return outerCount;
            }
            catch
            {
                // Reached when there are no blanks, so every cell counts as filled.
                return range.CountLarge;
            }
        }

        /// <summary>
        /// Maps the cell's validation rule to a type: list to dropdown options, whole number to
        /// int, decimal to decimal, date to DateTime and time to TimeSpan. Other rule types give
        /// null, and so does any COM error while reading the validation.
        /// </summary>
        private CellTypeWrapper GetCellTypeFromValidation(Worksheet worksheet, Range cell)
        {
            try
            {
                using var _ = _app.XlObject(() => cell.Validation, out var validation);

                if (validation == null)
                    return null;

                switch (validation.Type)
                {
                    case (int) XlDVType.xlValidateList:
                        return TryGetTypeFromListValidation(worksheet, validation);
                    case (int) XlDVType.xlValidateWholeNumber:
                        return new CellTypeWrapper
                        {
                            CellType = typeof(int)
                        };
                    case (int)XlDVType.xlValidateDecimal:
                        return new CellTypeWrapper
                        {
                            CellType = typeof(decimal)
                        };
                    case (int)XlDVType.xlValidateDate:
                        return new CellTypeWrapper
                        {
                            CellType = typeof(DateTime)
                        };
                    case (int)XlDVType.xlValidateTime:
                        return new CellTypeWrapper
                        {
                            CellType = typeof(TimeSpan)
                        };
                    default:
                        return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Options are read first as a cell range named by Formula1 and, if that fails, by
        /// splitting Formula1 as a comma list. null is returned when neither gives options.
        /// </summary>
        private static CellTypeWrapper TryGetTypeFromListValidation(Worksheet worksheet, Validation validation)
        {
            var dropdownOptionsArray = TryGetDropdownOptionsFromListValidationTypeBasedOnData(worksheet, validation) ?? TryGetDropdownOptionsFromListValidationTypeBasedOnFormula(validation);
            
            if (dropdownOptionsArray == null)
                return null;

            return new CellTypeWrapper {IsDropdown = true, DropdownOptions = dropdownOptionsArray};
        }

        /// <summary>
        /// Formula1 is used as a range reference on the given sheet. A single-cell source yields a
        /// scalar instead of an array and so returns null, which leaves it to the comma-list
        /// fallback. Errors from an address that does not resolve also return null.
        /// </summary>
        private static string[] TryGetDropdownOptionsFromListValidationTypeBasedOnData(Worksheet worksheet, Validation validation)
        {
            try
            {
                // the list source is a range of cells on the sheet
                using var _ = worksheet.Range[validation.Formula1].DisposeWithReleaseComObject(out var optionsRange);

                var options = optionsRange.Value as Array;

                if (options == null)
                    return null;

                // OfType drops empty cells, whose value is null, so they never become options.
                return options.OfType<object>().Select(o => o.ToString()).ToArray();
            }
            catch
            {
                return null;
            }
        }

        private static string[] TryGetDropdownOptionsFromListValidationTypeBasedOnFormula(Validation validation)
        {
            // Example: "Yes,No" gives ["Yes", "No"]; empty entries are kept and no spaces are
            // trimmed, so "a, b" gives "a" and " b".
            try
            {
                // the list source is a comma separated list of values
                return validation.Formula1.Split(new[] { ',' }, StringSplitOptions.None);
            }
            catch
            {
                return null;
            }
        }
    }
}
