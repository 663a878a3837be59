/*
 * Deletes, inserts and de-duplicates rows in Excel worksheets and tables through the Office
 * Interop API, using the shared ExtendedWorkbookApplication for the current sheet, COM wrappers
 * and auto-save. DeleteRows selects the sheet, checks whether the range is a single cell, turns
 * off alerts and unhides columns, then hands off to a private helper for the chosen
 * DeleteRowsOption. Its finally block restores alerts and re-hides the columns. Where several
 * blocks are deleted one after another, the list is reversed first so earlier deletions don't
 * shift later addresses. Each public method calls AutoSaveWorkbook after its change succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel
{
    /// <summary>
    /// Row-level operations that each run against whichever worksheet or table _app currently
    /// resolves, releasing every COM object they touch through using blocks.
    /// </summary>
    internal class RowOperations : IRowOperations
    {
        /// <summary>
        /// Shared application wrapper whose current worksheet is stateful: SetSheet changes what
        /// CurrentWorksheet returns for every later call.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;

        public RowOperations(ExtendedWorkbookApplication app)
        {
            _app = app;
        }

        /// <summary>
        /// Deletes rows of range on sheet according to deleteOption; isFullSheet swaps the address
        /// for the sheet's used range, indexesToDelete is read only by the Specific option, and
        /// deleteFirstRow only by the Visible option.
        /// </summary>
        public void DeleteRows(string range, string sheet, DeleteRowsOption deleteOption, bool isFullSheet, IEnumerable<RowRange> indexesToDelete = null, bool deleteFirstRow = false)
        {
            // The sheet must be selected first, because every CurrentWorksheet access below
            // depends on it.
            _app.SetSheet(sheet);

            var isSingleCell = false;
            using (_app.XlRange(() => _app.CurrentWorksheet.Range[range], out var xlRange, range))
            using (xlRange.Cells.DisposeWithReleaseComObject(out var cell))
            {
                // CountLarge is taken on the range the caller passed, before any metadata lookup,
                // so a one-cell input picks the single-cell branches of the helpers.
                isSingleCell = cell.CountLarge == 1;
            }

            // The old DisplayAlerts value is kept so the finally block can restore it even when a
            // deletion throws.
            var displayAlertsProperty = _app.ExcelApp.ComObj.DisplayAlerts;
            _app.ExcelApp.ComObj.DisplayAlerts = false;

            var columns = new List<int>();
            try
            {
                // The third argument is true only for a full-sheet delete that isn't removing
                // duplicates.
                var metadata = _app.MetadataOperations.GetExcelMetadataForRange(range, sheet, isFullSheet && deleteOption != DeleteRowsOption.Duplicates);

                // A full-sheet delete works on the GetUsedRangeExtendedTopLeft result; otherwise
                // it works on the address resolved by the metadata.
                using (_app.XlRange(() => isFullSheet ? _app.CurrentWorksheet.GetUsedRangeExtendedTopLeft() : _app.CurrentWorksheet.Range[metadata.Address], out var excelRange, range))
                {
                    using (excelRange.Columns.DisposeWithReleaseComObject(out var rangeColumns))
                    {
                        // Hidden columns are unhidden, so only row visibility decides which cells
                        // the visible-cell lookups return. Their worksheet column numbers, not
                        // their positions in the range, are recorded so that they can be re-hidden
                        // later.
                        for (var i = 1; i <= rangeColumns.Count; i++)
                        {
                            using (_app.XlRange(() => rangeColumns[i], out var column))
                            {
                                if (column.Hidden)
                                {
                                    column.Hidden = false;
                                    columns.Add(column.Column);
                                }
                            }
                        }

                        switch (deleteOption)
                        {
                            // A single-cell range matches no case for Duplicates, so nothing is
                            // deleted.
                            case DeleteRowsOption.Duplicates when !isSingleCell:
                                _app.RemoveDuplicatesRange(metadata.Address);
                                break;

                            case DeleteRowsOption.Visible:
                                DeleteVisibleRows(excelRange, deleteFirstRow, isSingleCell);
                                break;

                            case DeleteRowsOption.Hidden:
                                DeleteHiddenRows(excelRange, _app.ListSeparator, isSingleCell);
                                break;

                            case DeleteRowsOption.Specific:
                                // Validation throws before any row is deleted, so an index outside
                                // the range leaves the sheet untouched.
                                ValidateIndexesToDelete(metadata, indexesToDelete);
                                DeleteSpecificRows(excelRange, indexesToDelete, _app.ListSeparator);
                                break;
                        }
                    }
                    _app.AutoSaveWorkbook();
                }
            }
            finally
            {
                _app.ExcelApp.ComObj.DisplayAlerts = displayAlertsProperty;

                // The columns are re-hidden even if the deletion failed, since the unhiding
                // happened before the switch.
                if (columns.Count != 0)
                {
                    using (_app.CurrentWorksheet.Columns.DisposeWithReleaseComObject(out var wsColumns))
                    {
                        foreach (var column in columns)
                        {
                            // Indexing the sheet's Columns collection by the stored absolute
                            // column number targets the same column that was unhidden, even after
                            // rows were removed.
                            using (((Range)wsColumns[column]).DisposeWithReleaseComObject(out var resultCol))
                            {
                                resultCol.Hidden = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts nbOfRows blank rows into the range at address, before the row at the given
        /// 1-based position.
        /// </summary>
        public void InsertRangeRows(string address, int nbOfRows, int? position)
        {
            using (_app.XlRange(address, out var range))
            using (_app.XlObject(() => range.Rows, out var rows, ExcelContext.Generic))
            {
                _app.Execute(() =>
                {
                    // A missing position, or one past the row count, falls back to Count + 1. With
                    // 10 rows, position 12 becomes 11 and position 3 stays 3.
                    var positionValue = position.HasValue && position.Value <= rows.Count ? position.Value : rows.Count + 1;
                    using (_app.XlObject(() => (Range)rows[positionValue], out Range row, ExcelContext.Row, positionValue.ToString()))
                    {
                        // Each Insert shifts the target row down and puts a new row at its place,
                        // so inserting n times in a row yields n new rows directly above the
                        // original row.
                        for (var i = 0; i < nbOfRows; i++)
                            row.Insert(XlInsertShiftDirection.xlShiftDown);
                    }
                    _app.AutoSaveWorkbook();
                },
                ExcelContext.Range);
            }
        }

        /// <summary>
        /// Adds nbOfRows rows to the named table, using the same position rule as InsertRangeRows
        /// but with the table's ListRows count.
        /// </summary>
        public void InsertTableRows(string tableName, int nbOfRows, int? position)
        {
            using (_app.XlObject(() => _app.GetTable(tableName), out var table, ExcelContext.Generic))
            using (_app.XlObject(() => table.ListRows, out var listRows, ExcelContext.Generic))
            {
                _app.Execute(() =>
                {
                    // With 4 list rows, position null or 7 becomes 5, and position 2 stays 2. Each
                    // Add at the same index places a new row there and pushes the earlier new rows
                    // down.
                    var positionValue = position.HasValue && position.Value <= listRows.Count ? position.Value : listRows.Count + 1;
                    for (var i = 0; i < nbOfRows; i++)
                        listRows.Add(positionValue);

                    _app.AutoSaveWorkbook();
                },
                ExcelContext.Table);
            }
        }

        /// <summary>
        /// Removes duplicate rows in the range at address, comparing only the given sheet column
        /// numbers, with the first row taken as a header when hasHeaders is true.
        /// </summary>
        public void DeleteDuplicateRowsByColumns(string address, string sheet, IEnumerable<int> columns, bool hasHeaders)
        {
            var metadata = _app.MetadataOperations.GetExcelMetadataForRange(address, sheet, false, false);
            var rangeAddress = metadata.Address;
            using (_app.XlRange(rangeAddress, out var range))
            {
                var ccs = new object[columns.Count()];
                for (var i = 0; i < columns.Count(); i++)
                {
                    // RemoveDuplicates expects column offsets relative to the range, so sheet
                    // columns are rebased. With ColumnStart 2, columns 3 and 5 become 2 and 4.
                    ccs[i] = columns.ElementAt(i) - metadata.ColumnStart + 1;
                }

                // Screen updating is switched off for the operation and switched back on in the
                // outer finally, whether or not the removal fails.
                _app.ExcelApp.ComObj.ScreenUpdating = false;
                try
                {
                    using (_app.XlObject(() => _app.ExcelApp.ComObj.ActiveWindow, out var workbookWindow, ExcelContext.Generic))
                    {
                        var isMinimized = false;
                        var handle = IntPtr.Zero;
                        // When the active window is visible but minimized, ShowWindow is called on
                        // its handle before RemoveDuplicates, and isMinimized records this for the
                        // finally block.
                        if (workbookWindow is { Visible: true, WindowState: XlWindowState.xlMinimized })
                        {
                            handle = workbookWindow.GetWindowHwnd();
                            NativeMethods.ShowWindow(handle, 9);
                            isMinimized = true;
                        }
                        try
                        {
                            if (hasHeaders)
                            {
                                _app.Execute(() => range.RemoveDuplicates(ccs, XlYesNoGuess.xlYes), ExcelContext.Generic);
                            }
                            else
                            {
                                _app.Execute(() => range.RemoveDuplicates(ccs, XlYesNoGuess.xlNo), ExcelContext.Generic);
                            }
                        }
                        finally
                        {
                            // The second ShowWindow call runs only when the first one did, so a
                            // window that wasn't minimized is left as it was.
                            if (isMinimized)
                            {
                                NativeMethods.ShowWindow(handle, 6);
                            }
                        }
                    }
                }
                finally
                {
                    _app.ExcelApp.ComObj.ScreenUpdating = true;
                }
            }
            _app.AutoSaveWorkbook();
        }

        /// <summary>
        /// Validate IndexesToDelete to stop the execution if it affects rows outside the range.
        /// </summary>
        private void ValidateIndexesToDelete(ExcelMetadata metadata, IEnumerable<RowRange> indexesToDelete)
        {
            // Indexes are 1-based within the range. With RowStart 5 and RowEnd 14, valid indexes
            // are 1 to 10, so the ranges 0:3 and 9:11 are both rejected. The message lists ranges
            // as "0:3,9:11", and a one-row range appears as a single number.
            var maxValidIndex = metadata.RowEnd - metadata.RowStart + 1;
            var outsideIndex = indexesToDelete.Where(i => i.StartRowIndex < 1 || i.EndRowIndex > maxValidIndex).ToArray();
            if (outsideIndex.Any())
                throw new IndexOutOfRangeException(string.Format(UiPath_Excel.DeleteRow_InvalidIndexException, maxValidIndex, string.Join(",", outsideIndex.Select(x => x.StartRowIndex != x.EndRowIndex ? $"{x.StartRowIndex}:{x.EndRowIndex}" : x.StartRowIndex.ToString()))));
        }

        /// <summary>
        /// Deletes the specified ranges of rows
        /// </summary>
        private void DeleteSpecificRows(Range excelRange, IEnumerable<RowRange> indexesToDelete, string listSeparator)
        {
            // get the rows ranges to delete, as batches. Then reverse that, to keep the xlDeleteRows from shifting the row indexes
            var rows = excelRange.GetSubRangeBatchesFromRowRanges(indexesToDelete, listSeparator);
            rows.Reverse();
            foreach (var rowRange in rows)
            {
                using (rowRange.DisposeWithReleaseComObject())
                {
                    // Each batch is deleted through ExcelContextHelper with its A1 address, so
                    // that an error can name the block that failed.
                    ExcelContextHelper.Execute(() => rowRange.Delete(), ExcelContext.DeleteRange, rowRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                }
            }
        }
        
        #region Private Methods - Deleting Rows
        
        /// <summary>
        /// Deletes the rows of excelRange that Excel treats as hidden. In the multi-cell case,
        /// these are the gaps between the range and its visible cells.
        /// </summary>
        private void DeleteHiddenRows(Range excelRange, string listSeparator, bool isSingleCell)
        {
            // A single cell is deleted only when its row is hidden, and the row is unhidden before
            // the delete.
            if (isSingleCell)
            {
                using (excelRange.Rows.DisposeWithReleaseComObject(out var rowsCell))
                using (((Range)rowsCell[1]).DisposeWithReleaseComObject(out var rangeCell))
                {
                    if (rangeCell.Hidden)
                    {
                        rangeCell.Rows.Hidden = false;
                        ExcelContextHelper.Execute(() => excelRange.Delete(), ExcelContext.DeleteRange, excelRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                    }
                }
            }
            else
            {
                // The lookup returns null when no cells are visible, which sends control to the
                // else branch that deletes the whole range.
                var hiddenCells = excelRange.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible);
                if (hiddenCells != null)
                {
                    using (hiddenCells.DisposeWithReleaseComObject())
                    {
                        var gapsBetweenRanges = _app.CurrentWorksheet.GetGapsBetweenRanges(excelRange, hiddenCells, listSeparator);
                        // The gaps are deleted from the last one back, so removing one block does
                        // not shift the addresses of the blocks above it.
                        gapsBetweenRanges.Reverse();
                        foreach (var range in gapsBetweenRanges)
                        {
                            using (range.DisposeWithReleaseComObject())
                            {
                                range.Rows.Hidden = false;
                                ExcelContextHelper.Execute(() => range.Delete(), ExcelContext.DeleteRange, range.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                            }
                        }
                    }
                }
                else
                {
                    // With no visible cells, every row is hidden, so the whole range is unhidden
                    // and deleted in one call.
                    excelRange.Rows.Hidden = false;
                    ExcelContextHelper.Execute(() => excelRange.Delete(), ExcelContext.DeleteRange, excelRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                }
            }
        }

        /// <summary>
        /// Deletes visible rows and keeps the first row unless deleteFirstRow is true. A
        /// single-cell range without deleteFirstRow therefore deletes nothing, since its only row
        /// is the header.
        /// </summary>
        private void DeleteVisibleRows(Range excelRange, bool deleteFirstRow, bool isSingleCell)
        {
            if (deleteFirstRow)
            {
                DeleteVisibleRows(excelRange, isSingleCell);
            }
            else
            {
                if (!isSingleCell)
                {
                    var rangeWithoutHeaders = excelRange.GetWithoutHeadersOrNull();
                    if (rangeWithoutHeaders != null)
                    {
                        using (rangeWithoutHeaders.DisposeWithReleaseComObject())
                        {
                            // If there are no cells in range excluding the headers, then we need not do anything
                            DeleteVisibleRows(rangeWithoutHeaders);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the visible cells of inputRange. A single cell is deleted only when its row
        /// isn't hidden.
        /// </summary>
        private static void DeleteVisibleRows(Range inputRange, bool isSingleCell = false)
        {
            if (isSingleCell)
            {
                using (inputRange.Rows.DisposeWithReleaseComObject(out var rowsCell))
                using (((Range)rowsCell[1]).DisposeWithReleaseComObject(out var rangeCell))
                {
                    if (!rangeCell.Hidden)
                        ExcelContextHelper.Execute(() => inputRange.Delete(), ExcelContext.DeleteRange, inputRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                }
            }
            else
            {
                // All visible cells are deleted in one Delete call on the multi-area result. When
                // nothing is visible, the lookup returns null and nothing is deleted.
                var visibleCells = inputRange.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible);
                if (visibleCells != null)
                {
                    using (visibleCells.DisposeWithReleaseComObject())
                    {
                        ExcelContextHelper.Execute(() => visibleCells.Delete(), ExcelContext.DeleteRange, visibleCells.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing]);
                    }
                }
            }
        }
        #endregion
    }
}
