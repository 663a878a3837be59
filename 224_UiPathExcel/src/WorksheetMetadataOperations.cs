/*
 * Reads size and content facts about the current worksheet of an Excel interop session, and
 * appends a DataTable or a copied range into a sheet range, table or named range. Every member
 * works through the shared ExtendedWorkbookApplication in _app, so results depend on which sheet
 * and workbook are current when it is called. COM objects fetched along the way are released in
 * finally blocks or using scopes. AppendDataTable and AppendRange each build a write callback and
 * pass it to InternalAppendRange. That method finds the destination, adds a table row first when
 * the target is a table, runs the callback, and then either resizes a named range or deletes the
 * added row; AutoSaveWorkbook runs after each append.
 */
using System;
using System.Collections.Generic;


using UiPath.Excel.Helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Data;
using System.Runtime.InteropServices;
using UiPath.Excel.Contract;
using UiPath.Excel.Properties;
using XlFileFormat = Microsoft.Office.Interop.Excel.XlFileFormat;

namespace UiPath.Excel
{
    internal class WorksheetMetadataOperations : IWorksheetMetadataOperations
    {
        /// <summary>
        /// Shared session; metadata properties read its CurrentWorksheet, so callers must select
        /// the sheet before querying.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;

        public WorksheetMetadataOperations(ExtendedWorkbookApplication workbookApplication)
        {
            // Fails at construction so that no member later dereferences a null session.
            _app = workbookApplication ?? throw new ArgumentNullException(nameof(workbookApplication));
        }

        public int TotalRows
        {
            get
            {
                // Rows of the whole sheet, so Count is the grid height, not the number of used
                // rows.
                var rows = _app.CurrentWorksheet.Rows;

                try
                {
                    return rows.Count;
                }
                finally
                {
                    // Runs even if reading Count throws, so the Rows collection is never left
                    // unreleased.
                    MarshalHelpers.ReleaseAndClearComObject(ref rows);
                }
            }
        }

        public int TotalColumns
        {
            get
            {
                // Like TotalRows, this counts every column of the grid, not only used ones.
                var columns = _app.CurrentWorksheet.Columns;

                try
                {
                    return columns.Count;
                }
                finally
                {
                    MarshalHelpers.ReleaseAndClearComObject(ref columns);
                }
            }
        }

        public bool IsSheetEmpty
        {
            get
            {
                var worksheet = _app.CurrentWorksheet;

                // CountA over all cells counts non-blank entries, so zero means the sheet holds no
                // values or formulas.
                return _app.WorksheetFunction.CountA(worksheet.Cells) == 0d;
            }
        }

        public bool IsSheetProtected => _app.CurrentWorksheet.ProtectContents;

        /// <summary>
        /// Yields 0 when there is no current worksheet or no ListObjects collection.
        /// </summary>
        public int TablesCount => _app.CurrentWorksheet?.ListObjects?.Count ?? 0;

        public string RangeWithValuesAddress
        {
            get
            {
                Worksheet currentSheet = _app.CurrentWorksheet;
                try
                {
                    // Find "*" backwards from A1 wraps around to the end of the sheet, so
                    // searching by rows returns the last row holding any formula or value; on an
                    // empty sheet Find returns null and the index stays 0.
                    int lastRowWithContentsIndex = currentSheet.Cells.Find("*", currentSheet.Range["A1"],
                        XlFindLookIn.xlFormulas, XlLookAt.xlPart, XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false)?.Row ?? default;

                    // The same backward search in column order gives the last column with
                    // contents, or 0.
                    int lastColumnWithContentsIndex = currentSheet.Cells.Find("*", currentSheet.Range["A1"],
                        XlFindLookIn.xlFormulas, XlLookAt.xlPart, XlSearchOrder.xlByColumns, XlSearchDirection.xlPrevious, false)?.Column ?? default;

                    // The leftmost filled column is the smallest one found over the rows, starting at
                    // the top of UsedRange, that hold a value; the walk stops once UsedRange's first
                    // column is reached. Rows holding only formatting inside UsedRange are skipped
                    // until the last row with contents.
                    int firstCellColumnIndexWithContent = default;
                    {
                        var found = false;
                        var rowNumber = default(int);
                        using IDisposable _ = _app.XlRange(() => currentSheet.UsedRange.Rows[1], out Range rc);
                        rowNumber = rc.Row;
                        var usedRangeFirstColumn = rc.Column;
                        // The loop can stop early: once a hit lies in UsedRange's first column, no
                        // smaller column can exist. For example, with UsedRange starting at B3,
                        // row 3 first filled at D and row 4 at B, the walk ends after row 4.
                        while (rowNumber <= lastRowWithContentsIndex && (!found || firstCellColumnIndexWithContent > usedRangeFirstColumn))
                        {
                            var columnIndex = FindFirstCellColumnIndexInExcelRow(rowNumber);

                            // A 0 result means the row has no values, so it never replaces an
                            // earlier hit.
                            if (columnIndex != default && (!found || columnIndex < firstCellColumnIndexWithContent))
                            {
                                firstCellColumnIndexWithContent = columnIndex;
                                found = true;
                            }

                            rowNumber++;
                        }
                    }

                    // The topmost filled row is found the same way, walking columns from the left
                    // edge of UsedRange up to the last column with contents, or until UsedRange's
                    // first row is reached.
                    int firstCellRowIndexWithContent = default;
                    {
                        var found = false;
                        var columnNumber = default(int);
                        using IDisposable _ = _app.XlRange(() => currentSheet.UsedRange.Columns[1], out Range column);
                        columnNumber = column.Column;
                        var usedRangeFirstRow = column.Row;
                        // Mirrors the column walk; it stops early once a hit lies in UsedRange's
                        // first row.
                        while (columnNumber <= lastColumnWithContentsIndex && (!found || firstCellRowIndexWithContent > usedRangeFirstRow))
                        {
                            var rowIndex = FindFirstCellRowIndexInExcelColumn(columnNumber);

                            if (rowIndex != default && (!found || rowIndex < firstCellRowIndexWithContent))
                            {
                                firstCellRowIndexWithContent = rowIndex;
                                found = true;
                            }

                            columnNumber++;
                        }
                    }

                    // Any bound left at 0 means no contents were found, such as on an empty sheet,
                    // and no address is produced.
                    if (firstCellRowIndexWithContent == default || firstCellColumnIndexWithContent == default ||
                        lastRowWithContentsIndex == default || lastColumnWithContentsIndex == default)
                    {
                        return null;
                    }

                    string firstColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(firstCellColumnIndexWithContent);
                    string lastColumnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(lastColumnWithContentsIndex);

                    // Example: first column 2, first row 3, last column 4 and last row 10 give
                    // "B3:D10", if the helper converts 2 and 4 to B and D.
                    return $"{firstColumnLetter}{firstCellRowIndexWithContent}:{lastColumnLetter}{lastRowWithContentsIndex}";
                }
                catch (Exception)
                {
                }
                // Reached when the try block throws, since the catch discards every exception;
                // callers get null for both errors and empty sheets.
                return null;


                // Column 1 is tested on its own because Find starts after its After cell and would
                // skip it. Otherwise this returns the column of the first value to the right, or
                // 0. It matches xlValues, whereas the outer bounds use xlFormulas.
                int FindFirstCellColumnIndexInExcelRow(int rowNumber)
                {
                    var worksheet = _app.CurrentWorksheet;
                    using (_app.XlRange(() => worksheet.Cells[rowNumber, 1], out Range range))
                    using (_app.XlRange(() => range.EntireRow, out Range entireRow))
                    using (_app.XlRange(() => entireRow.Cells[1, 1], out Range firstCell))
                    {
                        if (firstCell.Value != null)
                        {
                            return firstCell.Column;
                        }

                        Range lastCell = entireRow.Find("*", firstCell, XlFindLookIn.xlValues, XlLookAt.xlPart, XlSearchOrder.xlByColumns, XlSearchDirection.xlNext, false);

                        return lastCell?.Column ?? default;
                    }
                }

                // Column counterpart of FindFirstCellColumnIndexInExcelRow: it checks row 1
                // directly, then searches down the column, returning 0 when nothing is found.
                int FindFirstCellRowIndexInExcelColumn(int colNumber)
                {
                    var worksheet = _app.CurrentWorksheet;
                    using (_app.XlRange(() => worksheet.Cells[1, colNumber], out Range range))
                    using (_app.XlRange(() => range.EntireColumn, out Range entireCol))
                    using (_app.XlRange(() => entireCol.Cells[1, 1], out Range firstCell))
                    {
                        if (firstCell.Value != null)
                        {
                            return firstCell.Row;
                        }

                        Range lastCell = entireCol.Find("*", firstCell, XlFindLookIn.xlValues, XlLookAt.xlPart, XlSearchOrder.xlByRows, XlSearchDirection.xlNext, false);

                        return lastCell?.Row ?? default;
                    }
                }
            }
        }

        /// <summary>
        /// Being an iterator, the sheet lookup and any "Worksheet not found" exception happen at
        /// first enumeration, not at the call. It yields whole-column, whole-block and whole-row
        /// addresses spanning the full grid.
        /// </summary>
        public IEnumerable<string> GetSheetAddresses(string worksheetName)
        {
           var worksheet = GetWorksheetWithCurrentCheck(worksheetName, out var shouldDispose);
           Range rows = null;
           Range columns = null;
           var rowCount = 0;
           var colCount = 0;
           try
           {
               rows = worksheet.Rows;
               rowCount = rows.Count;

               columns = worksheet.Columns;
               colCount = columns.Count;
           }
           finally
           {
               if (rows != null)
               {
                   MarshalHelpers.ReleaseAndClearComObject(ref rows);
               }

               if (columns != null)
               {
                   MarshalHelpers.ReleaseAndClearComObject(ref columns);
               }

               // Only a worksheet found by name is released; the current worksheet belongs to _app
               // and stays usable.
               if (shouldDispose)
               {
                   MarshalHelpers.ReleaseAndClearComObject(ref worksheet);
               }
           }

           // Counts are read and every COM object released before the first yield, so no reference
           // is held while the caller iterates.
           var lastColumnName = ExcelUtilities.ConvertColumnIndexToColumnLetter(colCount);
           var lastRowIndex = rowCount;

           yield return $"{ExcelConstants.FirstColumnName}:{lastColumnName}";
           yield return $"{ExcelConstants.FirstColumnName}{ExcelConstants.FirstRowIndex}:{lastColumnName}{lastRowIndex}";
           yield return $"{ExcelConstants.FirstRowIndex}:{lastRowIndex}";
        }

        public void AppendDataTable(DataTable source, ExcelRangeInfo rangeToAppendTo, bool excludeHeaders)
        {
            // Makes the destination sheet current before the data is converted and written.
            _app.SetSheet(rangeToAppendTo.WorksheetName, true);
            // Headers become the first row unless excluded; the result is a two-dimensional array
            // of rows by columns.
            var sourceValues = _app.FromDataTableToExcelData(source, !excludeHeaders);
            var sourceRows = sourceValues.GetLength(0);
            var sourceColumns = sourceValues.GetLength(1);

            _app.Execute(() =>
            {
                // A DataTable always starts at column index 1 and is never transposed.
                InternalAppendRange(rangeToAppendTo, sourceRows, sourceColumns, 1, false, destinationRange =>
                {
                    // A destination whose shape differs is resized from its top-left cell to the
                    // source's shape. For example, a 1x1 target and a 5x3 source give Resize[5,
                    // 3]; an empty source writes nothing.
                    if (destinationRange.RowsCount() != sourceRows || destinationRange.ColumnsCount() != sourceColumns)
                    {
                        if (sourceColumns != 0 && sourceRows != 0)
                        {
                            using (destinationRange.Resize[sourceRows, sourceColumns].DisposeWithReleaseComObject(out var resizedSource))
                            {
                                resizedSource.Value = sourceValues;
                            }
                        }
                    }
                    else
                    {
                        destinationRange.Value = sourceValues;
                    }

                    // Returns true even when nothing was written, so InternalAppendRange keeps any
                    // added table row and resizes named ranges.
                    return true;
                });
            }, ExcelContext.Generic);

            _app.AutoSaveWorkbook();
        }

        public void AppendRange(RangeWrapper rangeToCopy, ExcelRangeInfo rangeToAppendTo, bool transpose, CopyPasteRangeOptions options, int startingColumnIndex)
        {
            var comRangeToCopy = rangeToCopy.Range;

            _app.Execute(() =>
            {
                InternalAppendRange(rangeToAppendTo, comRangeToCopy.RowsCount(), comRangeToCopy.ColumnsCount(), startingColumnIndex, transpose, destinationRange =>
                {
                    // A failed Copy returns false, so InternalAppendRange deletes the table row it
                    // added.
                    if (!comRangeToCopy.Copy())
                    {
                        return false;
                    }

                    try
                    {
                        // Blanks in the source are skipped only for the SkipBlanks option; the
                        // paste type comes from the options.
                        destinationRange.PasteSpecial(options.GetExcelFormat(), XlPasteSpecialOperation.xlPasteSpecialOperationNone, SkipBlanks: options == CopyPasteRangeOptions.SkipBlanks, Transpose: transpose);
                    }
                    catch (COMException exc) when (transpose)
                    {
                        // Only transposed pastes are wrapped in ExcelException; other COM errors
                        // propagate unchanged.
                        throw new ExcelException(UiPath_Excel.AppendRangeTransposedFailedException, exc);
                    }

                    return true;
                });
            }, ExcelContext.PasteSpecial);

            _app.AutoSaveWorkbook();
        }

        /// <summary>
        /// Returns the current sheet with shouldDispose false, or a looked-up sheet that the caller
        /// must release. The current-name test is case-sensitive, while the lookup is not, so a
        /// name differing only in case goes through the lookup.
        /// </summary>
        private Worksheet GetWorksheetWithCurrentCheck(string worksheetName, out bool shouldDispose)
        {
            shouldDispose = true;
            if (_app.CurrentWorksheetName == worksheetName)
            {
                shouldDispose = false;
                return _app.CurrentWorksheet;
            }

            var sheet = FindWorksheetByName(worksheetName);

            if (sheet == null)
            {
                throw new ArgumentException("Worksheet not found: " + worksheetName);
            }

            return sheet;
        }

        private Worksheet FindWorksheetByName(string sheetName)
        {
            Sheets sheets = null;
            try
            {
                sheets = _app.CurrentWorkbook.Sheets;

                // Sheets is a 1-based COM collection.
                for (var i = 1; i <= sheets.Count; i++)
                {
                    dynamic sheet = sheets[i];
                    // The type test skips non-worksheet sheets such as charts. A null sheetName
                    // never matches, so the lookup returns null and the caller throws.
                    if (sheet is Worksheet worksheet
                        && worksheet.Name.ToLowerInvariant().Equals(sheetName?.ToLowerInvariant()))
                    {
                        // The matching sheet is returned unreleased; the caller owns it.
                        return worksheet;
                    }

                    // Each non-matching sheet is released as the loop moves on.
                    Marshal.ReleaseComObject(sheet);
                }
            }
            finally
            {
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                }
            }

            return null;
        }

        /// <summary>
        /// The write callback performs the actual paste and reports whether anything was written,
        /// which decides the follow-up step.
        /// </summary>
        private void InternalAppendRange(ExcelRangeInfo rangeToAppendTo, int rangeToCopyRowCount, int rangeToCopyColumnCount, int startingColumnIndex, bool transpose, Func<Range, bool> write)
        {
            var destinationSheet = _app.GetSheetByNameOrThrow(rangeToAppendTo.WorksheetName);

            using (destinationSheet.DisposeWithReleaseComObject())
            using (_app.XlRange(() => destinationSheet.GetDestinationAppendRange(rangeToAppendTo, startingColumnIndex), out Range destinationRange, rangeToAppendTo.Name))
            {
                ListRow rowToDelete = null;
                try
                {
                    if (rangeToAppendTo.Type == ExcelRangeType.Table)
                    {
                        // Add a row to avoid copying the formulas from the last row of table.
                        ListObject table;
                        using (destinationSheet.ListObjects.Item[rangeToAppendTo.Name].DisposeWithReleaseComObject(out table))
                        {
                            // The row stays if the write succeeds and is deleted if it fails.
                            rowToDelete = table.AddRow();
                        }
                    }

                    // Paste the rows from range to a new destination range - each range type has its own append strategy
                    var writeSucceeded = write(destinationRange);

                    if (writeSucceeded)
                    {
                        if (rangeToAppendTo.Type == ExcelRangeType.NamedRange)
                        {
                            // Updates the destination named range Refers Range - we either add the number of rows to the existing range or we increase
                            // the range to the right, according to where the selection starts, and update the named range reference.
                            int rowsToAdd = transpose ? rangeToCopyColumnCount : rangeToCopyRowCount;
                            int colsToAdd = transpose ? rangeToCopyRowCount : rangeToCopyColumnCount;
                            _app.CurrentWorkbook.TryResizeDestinationNamedRange(rangeToAppendTo.Name, rowsToAdd, colsToAdd, startingColumnIndex);
                        }
                    }
                    else
                    {
                        // Nothing was added - follow up actions should clean up
                        rowToDelete?.Delete();
                    }
                }
                finally
                {
                    // Releases the ListRow reference in every case, after any Delete.
                    rowToDelete?.DisposeWithReleaseComObject().Dispose();
                }

            }
        }
    }
}
