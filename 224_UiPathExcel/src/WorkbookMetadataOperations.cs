/*
 * Reads and writes Excel worksheet data over COM interop for the workbook held by an
 * ExtendedWorkbookApplication: single cells, ranges with ExcelMetadata, tables by name,
 * single-cell writes, and worksheet-function lookups. Range reads take the current sheet's
 * UsedRange, let IntersectWithUsedRange turn the requested address into a concrete Range plus
 * metadata, then either convert it cell by cell through a converter delegate (ConvertRangeToArray)
 * or read it in bulk through _app.ReadRange. Most COM objects are scoped by _app.XlRange/XlObject
 * using blocks, and the rest are released explicitly in finally blocks. Work happens on _app's
 * current worksheet, so WriteCellWithOffset and GetExcelMetadataForRange call SetSheet first when
 * given a sheet. COMExceptions are mostly rethrown as ExcelException with a formatted resource
 * message, while the lookup functions turn them into null or -1.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;
using UiPath.Excel.Properties;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace UiPath.Excel
{
    /// <summary>
    /// Keeps no state of its own beyond the two injected collaborators; every call reads the
    /// current workbook and worksheet from _app at the time it runs.
    /// </summary>
    internal class WorkbookMetadataOperations : IWorkbookMetadataOperations
    {
        /// <summary>
        /// Supplies the current workbook, worksheet, Excel application COM object and the
        /// XlRange/XlObject helpers that scope COM lifetimes; the constructor requires it.
        /// </summary>
        private readonly ExtendedWorkbookApplication _app;
        /// <summary>
        /// Resolves a sheet and address to a Range and runs a callback on it for
        /// GetExcelMetadataForRange and the lookup methods; it is not null-checked, so a null only
        /// surfaces when one of those paths runs.
        /// </summary>
        private readonly ExcelActionExecutor _executor;

        public WorkbookMetadataOperations(ExtendedWorkbookApplication workbookApplication, ExcelActionExecutor executor)
        {
            _app = workbookApplication ?? throw new System.ArgumentNullException(nameof(workbookApplication));
            _executor = executor;
        }

        /// <summary>
        /// Returns cell texts in the requested format; with no option it uses the current
        /// workbook's init args, and if those are absent too, the converter falls back to the
        /// default user-friendly text.
        /// </summary>
        public string[,] ReadRangeText(string rangeAddress, bool visibleOnly, bool extendSingleCell, ReadFormattingOptions? readFormattingOptions, out ExcelMetadata excelMetadata)
        {
            if (!readFormattingOptions.HasValue)
                readFormattingOptions = _app.CurrentWorkbookInitArgs?.ReadFormatting;

            // The converter is built once per call and then applied to every cell by
            // InternalReadRange.
            var cellConverter = this.GetCellTextConverterFunc(rangeAddress, readFormattingOptions);

            return InternalReadRange(rangeAddress, visibleOnly, extendSingleCell, cellConverter, out excelMetadata);
        }

        /// <summary>
        /// Only the visible-only path reads cell by cell; otherwise the whole resolved range is
        /// read in one bulk call, and no visibility filter is applied on that path here.
        /// </summary>
        public object[,] ReadRange(string rangeAddress, bool visibleOnly, bool extendSingleCell, out ExcelMetadata excelMetadata)
        {
            if (visibleOnly)
                return InternalReadRange(rangeAddress, visibleOnly, extendSingleCell, cell => cell.Value, out excelMetadata);
            else
                return this.ReadRangeRawValuesOptimized(rangeAddress, extendSingleCell, out excelMetadata);
        }

        /// <summary>
        /// Both public single-cell reads share InternalReadCellValue; this one also builds
        /// ExcelMetadata for the cell read.
        /// </summary>
        public CellValue<T> ReadCellWithMetadata<T>(string cellAddress, int rowOffset, int colOffset) =>
            InternalReadCellValue<T>(cellAddress, rowOffset, colOffset, true);

        public CellValue<T> ReadCellValue<T>(string cellAddress, int rowOffset, int colOffset) =>
            InternalReadCellValue<T>(cellAddress, rowOffset, colOffset, false);

        /// <summary>
        /// Reads the cell at zero-based offsets from the top-left of cellAddress; Cells is
        /// one-based, so offsets 0,0 read the first cell and 2,1 read row 3, column 2 of the range.
        /// The value is cast directly to T, so a T that does not match the stored type throws
        /// InvalidCastException, which is not wrapped.
        /// </summary>
        private CellValue<T> InternalReadCellValue<T>(string cellAddress, int rowOffset, int colOffset, bool loadMetadata = true)
        {
            try
            {
                // Both ranges sit in using blocks, so they are released once the CellValue has
                // been built.
                using (_app.XlRange(() => _app.CurrentWorksheet.Range[cellAddress], out var targetRange, cellAddress))
                {
                    using (_app.XlRange(() => targetRange.Cells[rowOffset + 1, colOffset + 1], out var readCellRange))
                    {
                        T value = (T)readCellRange.Value;
                        // The text uses the current workbook's read-formatting option, not a
                        // per-call option.
                        string valueText = GetCellTextConverterFunc(cellAddress, _app.CurrentWorkbookInitArgs?.ReadFormatting)(readCellRange);

                        // isWholeRange is false, so the metadata describes just this one cell's
                        // bounds.
                        if (loadMetadata)
                        {
                            var excelMetadata = this.CreateExcelMetadataForRange(readCellRange, false);
                            return new CellValue<T>(value, valueText, excelMetadata);
                        }

                        return new CellValue<T>(value, valueText, null);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only COM failures are translated; the message carries the address and both
                // offsets.
                throw new ExcelException(string.Format(UiPath_Excel.ReadCellValueException, cellAddress, rowOffset, colOffset), e);
            }
        }

        /// <summary>
        /// Finds a table (ListObject) by case-insensitive name across all worksheets of the current
        /// workbook and returns its address, column names and owning sheet; throws ExcelException
        /// when nothing matches or the address cannot be determined.
        /// </summary>
        public ExcelTableMetadata GetTableMetadata(string tableName)
        {
            // Filled through the lambda's out parameter, so it holds the sheet name only after
            // XlObject has run the search.
            string tableSheetName = null;
            using (_app.XlObject(() => SearchTableByName(tableName, out tableSheetName), out var listObject))
            {
                if (listObject == null)
                {
                    throw new ExcelException(string.Format(UiPath_Excel.TableNotFound, tableName));
                }

                var columns = listObject.GetTableColumnNames();
                var tableAddress = listObject.GetTableAddress();

                if (tableAddress == null)
                {
                    throw new ExcelException(string.Format(UiPath_Excel.CouldNotDetermineTableAddress, tableName));
                }

                return new ExcelTableMetadata
                {
                    Address = tableAddress,
                    Worksheet = tableSheetName,
                    Columns = columns,
                    TableName = tableName,
                    RangeType = ExcelRangeType.Table
                };
            }
        }

        /// <summary>
        /// Runs the same full-workbook search as GetTableMetadata and releases the found table at
        /// once; only existence is reported.
        /// </summary>
        public bool TableExistsInWorkbook(string tableName)
        {
            using (_app.XlObject(() => SearchTableByName(tableName, out _), out var table))
                return table != null;
        }

        /// <summary>
        /// Writes on the current worksheet: a null sheet skips the sheet switch, and no sheet is
        /// created.
        /// </summary>
        public void WriteCellWithOffset(string range, string data, int rowOffset) =>
            WriteCellWithOffset(null, range, data, rowOffset, false);

        /// <summary>
        /// Writes one value into the cell found by shifting range down by rowOffset rows (a
        /// negative offset moves up), then autosaves; text starting with '=' is written as a
        /// formula.
        /// </summary>
        public void WriteCellWithOffset(string sheet, string range, string data, int rowOffset, bool createSheet)
        {
            try
            {
                // An empty address is rejected with ArgumentNullException, which the COMException
                // handler below does not catch.
                if (string.IsNullOrEmpty(range))
                    throw new System.ArgumentNullException(nameof(range));

                // The sheet is switched only when it differs from the current one; createSheet is
                // passed on to SetSheet.
                if (sheet != null && _app.CurrentWorksheetName != sheet)
                    _app.SetSheet(sheet, createSheet);

                using (_app.XlRange(() => _app.CurrentWorksheet.Range[range], out var targetRange, range))
                {
                    using (_app.XlRange(() => targetRange.Offset[rowOffset, 0], out var offsetRange))
                    {
                        // A locked cell on a sheet with protected contents is refused before any
                        // write, so the caller gets a specific ExcelException rather than a COM
                        // failure.
                        if (_app.CurrentWorksheet.ProtectContents && offsetRange.Locked)
                            throw new ExcelException(UiPath_Excel.LockedRangeException);

                        // The write runs inside ExcelContextHelper.Execute with the WriteRange
                        // context and the data passed along.
                        ExcelContextHelper.Execute(() =>
                        {
                            // Formula2 is set through dynamic binding; if that assignment throws
                            // for any reason, the same string is written through Value instead.
                            if (data != null && data.StartsWith("="))
                            {
                                try
                                {
                                    ((dynamic)offsetRange).Formula2 = data;
                                }
                                catch (System.Exception)
                                {
                                    offsetRange.Value = data;
                                }
                            }
                            else
                            {
                                offsetRange.Value = data;
                            }
                        }, ExcelContext.WriteRange, data);
                    }
                }

                // Autosave runs only after a write that did not throw, and after both range
                // objects have been released.
                _app.AutoSaveWorkbook();
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Message is formatted with the original address and rowOffset.
                throw new ExcelException(string.Format(UiPath_Excel.WriteCellWithOffsetException, range, rowOffset), e);
            }
        }

        /// <summary>
        /// Describes a range without reading its values. With clipToUsedRange, the address is
        /// resolved against the sheet's UsedRange the same way reads do (single cells extended,
        /// row/column addresses trimmed), and visible row spans can be attached. Otherwise the
        /// executor resolves the address exactly as given.
        /// </summary>
        public ExcelMetadata GetExcelMetadataForRange(string range, string worksheet, bool clipToUsedRange = false, bool addVisibleRows = false)
        {
            try
            {
                if (clipToUsedRange)
                {
                    // Needed because both UsedRange and IntersectWithUsedRange work on the current
                    // worksheet.
                    _app.SetSheet(worksheet);

                    using (_app.XlObject(() => _app.CurrentWorksheet.UsedRange, out var usedRange))
                    {
                        IntersectWithUsedRange(range, usedRange, true, out var resultRange, out var excelMetadata);
                        // Null metadata means no range was resolved, which is reported as the
                        // range lying outside the used range.
                        if (excelMetadata == null)
                        {
                            throw new System.ArgumentException(string.Format(UiPath_Excel.RangeOutsideOfUsedRange, worksheet, range));
                        }

                        if (addVisibleRows)
                        {
                            try
                            {
                                // Visible row spans are best effort: any failure leaves
                                // VisibleRowIds unset and the metadata is still returned.
                                excelMetadata.VisibleRowIds = this.GetVisibleRowRanges(resultRange);
                            }
                            catch (System.Exception)
                            {

                            }
                        }

                        // IntersectWithUsedRange hands the resolved range to the caller, so it is
                        // released here; usedRange is released by the enclosing using.
                        WorkbookApplication.ReleaseAndClearComObject(ref resultRange);
                        return excelMetadata;
                    }
                }
                else
                {
                    // Without clipping, the address is not trimmed, so a whole-column address
                    // yields metadata covering every row of the sheet.
                    return _executor.ExecuteForCurrentWorkbook(targetRange =>
                    {
                        var excelMetadata = this.CreateExcelMetadataForRange(targetRange, false);

                        // An explicit worksheet name is copied onto the metadata; otherwise the
                        // name is read from the range's own Worksheet.
                        if (worksheet != null)
                        {
                            excelMetadata.Worksheet = worksheet;
                        }
                        else
                        {
                            using (_app.XlObject(() => targetRange.Worksheet, out var resultRangeWorksheet))
                            {
                                excelMetadata.Worksheet = resultRangeWorksheet.Name;
                            }
                        }

                        return excelMetadata;
                    }, worksheet, range);
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.RangeMetadataException, range), ex);
            }
        }

        /// <summary>
        /// Runs Excel's VLOOKUP through WorksheetFunction on the range the executor resolves; any
        /// COM failure, such as Excel finding no match, returns null, so a failed lookup cannot be
        /// told apart from a null result.
        /// </summary>
        public object VLookup(object value, string sheet, string range, int resultColumnIndex, bool approximateMatch)
        {
            try
            {
                using (_app.XlObject(() => _app.ExcelApp.ComObj.WorksheetFunction, out var worksheetFunction))
                    return _executor.ExecuteForCurrentWorkbook(targetRange => worksheetFunction.VLookup(value, targetRange, resultColumnIndex, approximateMatch), sheet, range);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// sourceRange is resolved twice: once by _app.XlRange as the lookup vector and once by the
        /// executor, whose callback ignores its own range argument. With resultRange, the
        /// two-vector form of LOOKUP is used; without it, the single-argument form runs on source
        /// alone. COM failures return null.
        /// </summary>
        public object Lookup(object value, string sourceRange, string sheet, string resultRange)
        {
            try
            {
                using (_app.XlObject(() => _app.ExcelApp.ComObj.WorksheetFunction, out Microsoft.Office.Interop.Excel.WorksheetFunction worksheetFunction))
                using (_app.XlRange(sourceRange, out var source))
                    return _executor.ExecuteForCurrentWorkbook<object>(targetRange =>
                    {
                        if (resultRange != null)
                        {
                            using (_app.XlRange(resultRange, out var result))
                                return worksheetFunction.Lookup(value, source, result);
                        }
                        else
                        {
                            return worksheetFunction.Lookup(value, source);
                        }
                    }, sheet, sourceRange);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns MATCH's one-based position within the range, cast to int, with -1 for any COM
        /// failure including no match; matchType is passed through with Excel's meaning (0 exact, 1
        /// largest value not above, -1 smallest value not below).
        /// </summary>
        public int Match(object value, string sheet, string range, int matchType)
        {
            try
            {
                using (_app.XlObject(() => _app.ExcelApp.ComObj.WorksheetFunction, out var worksheetFunction))
                    return _executor.ExecuteForCurrentWorkbook(targetRange => (int)worksheetFunction.Match(value, targetRange, matchType), sheet, range);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return -1;
            }
        }

        /// <summary>
        /// Same as VLookup, except resultRowIndex picks the row to return; COM failures return
        /// null.
        /// </summary>
        public object HLookup(object value, string sheet, string range, int resultRowIndex, bool approximateMatch)
        {
            try
            {
                using (_app.XlObject(() => _app.ExcelApp.ComObj.WorksheetFunction, out Microsoft.Office.Interop.Excel.WorksheetFunction worksheetFunction))
                    return _executor.ExecuteForCurrentWorkbook(targetRange => worksheetFunction.HLookup(value, targetRange, resultRowIndex, approximateMatch), sheet, range);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks the columns of range left to right and returns the intersection of range with the
        /// first one that is not hidden, or null when every column is hidden. For B2:D9 with column
        /// B hidden, the result is C2:C9. The returned Range is not scoped, so the caller must
        /// release it.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range GetFirstVisibleColumn(Microsoft.Office.Interop.Excel.Range range)
        {
            using (_app.XlObject(() => range.Columns, out var columns))
                for (int colIndex = 1; colIndex <= columns.Count; colIndex++)
                {
                    using (_app.XlObject(() => columns.Columns[colIndex], out var currentColumn))
                        if (currentColumn.Hidden)
                            continue;
                        else
                            return _app.ExcelApp.ComObj.Intersect(range, currentColumn);
                }

            return null;
        }

        /// <summary>
        /// Turns the named table into a plain range through Unlist, and does nothing when no table
        /// matches; the match is released afterwards because SearchTableByName returns it
        /// unreleased.
        /// </summary>
        public void FormatTableAsRange(string tableName)
        {
            var table = this.SearchTableByName(tableName, out _);
            if (table == null)
            {
                return;
            }

            using (table.DisposeWithReleaseComObject())
                table.Unlist();
        }

        /// <summary>
        /// Builds the bounds from the range's first row and column plus its row and column counts:
        /// B3:D7 gives columns 2 to 4, rows 3 to 7, 3 columns and 5 rows. IsVisible is false when
        /// the rows or the columns report hidden.
        /// </summary>
        private ExcelMetadata CreateExcelMetadataForRange(Microsoft.Office.Interop.Excel.Range resultRange, bool isWholeRange)
        {
            var excelMetadata = new ExcelMetadata();

            using (_app.XlRange(() => resultRange.Columns, out var resultColumns))
                using (_app.XlRange(() => resultRange.Rows, out var resultRows))
                {
                    excelMetadata.ColumnStart = resultRange.Column;
                    excelMetadata.ColumnEnd = resultRange.Column + resultColumns.Count - 1;
                    excelMetadata.RowStart = resultRange.Row;
                    excelMetadata.RowEnd = resultRange.Row + resultRows.Count - 1;
                    excelMetadata.IsWholeRange = isWholeRange;
                    excelMetadata.NumberOfColumns = resultColumns.Count;
                    excelMetadata.NumberOfRows = resultRows.Count;
                    excelMetadata.IsVisible = !(resultRows.Hidden || resultColumns.Hidden);
                    var address = resultRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
                    // Whole-row addresses such as $3:$5 contain no letters; they are rebuilt as an
                    // explicit cell range from the computed column bounds, giving an A1-style
                    // address with column letters.
                    if (!address.Any(char.IsLetter))
                    {
                        address = $"${ExcelUtilities.ConvertColumnIndexToColumnLetter(excelMetadata.ColumnStart)}${resultRange.Row}:${ExcelUtilities.ConvertColumnIndexToColumnLetter(excelMetadata.ColumnEnd)}${excelMetadata.RowEnd}";
                    }
                    excelMetadata.Address = address;
                    using (_app.XlObject(() => resultRows.Worksheet, out var worksheet))
                    {
                        excelMetadata.Worksheet = worksheet.Name;
                    }
                }

            return excelMetadata;
        }

        /// <summary>
        /// Trims a whole-column or whole-row range so it ends where the used range ends, keeping
        /// its own top-left corner. Example: A:C against used range B2:E10 intersects to B2:C10,
        /// giving Resize[9 + 2 - 1, 2 + 2 - 1] = Resize[10, 3], which is A1:C10. With no overlap,
        /// the range is cut to its first row. The returned range belongs to the caller.
        /// </summary>
        private Range ResizeColumnOrRowRangesToUsedRange(Range usedRange, Range resultRange)
        {
            using (_app.XlRange(() => _app.ExcelApp.ComObj.Intersect(resultRange, usedRange), out var intersectRange))
            {
                if (intersectRange == null)
                    return resultRange.Resize[1, resultRange.ColumnsCount()];
                using (_app.XlRange(() => intersectRange.Rows, out var intersectRows))
                using (_app.XlRange(() => intersectRange.Columns, out var intersectColumns))
                    return resultRange.Resize[intersectRows.Count + intersectRows.Row - resultRange.Row, intersectColumns.Count + intersectColumns.Column - resultRange.Column];
            }
        }

        /// <summary>
        /// Probes only the first visible column so each sheet row is counted once. The areas of its
        /// visible cells become contiguous start/end row spans through ExcelUtilities.GetRowTuple.
        /// A single-row probe is taken as one span without a visible-cells query, and having no
        /// visible cells gives an empty list.
        /// </summary>
        private List<AbsoluteRowRangeAddress> GetVisibleRowRanges(Range range)
        {
            var rows = new List<AbsoluteRowRangeAddress>();

            using (_app.XlObject(() => this.GetFirstVisibleColumn(range), out var firstVisibleColumn))
            {
                if (firstVisibleColumn.RowsCount() == 1)
                {
                    // Absolute A1 address without the external workbook/sheet prefix, which is the
                    // form GetRowTuple parses here.
                    var address = firstVisibleColumn.get_AddressLocal(true, true, XlReferenceStyle.xlA1, false);
                    rows.AddRange(ExcelUtilities.GetRowTuple(address));

                    return rows;
                }

                using (_app.XlObject(() => firstVisibleColumn.GetSpecialCellsOrNull(XlCellType.xlCellTypeVisible), out var visibleRows))
                {
                    if (visibleRows == null)
                    {
                        return rows;
                    }

                    // Each area of the visible-cells range is one unbroken block of visible rows,
                    // so hidden rows fall in the gaps between areas.
                    using (_app.XlObject(() => visibleRows.Areas, out var areas))
                        for (int i = 1; i <= areas.Count; i++)
                        {
                            using (_app.XlObject(() => areas[i], out var currentArea))
                            {
                                var address = currentArea.get_AddressLocal(true, true, XlReferenceStyle.xlA1, false);
                                rows.AddRange(ExcelUtilities.GetRowTuple(address));
                            }
                        }

                    return rows;
                }
            }
        }

        /// <summary>
        /// Produces a one-based 2D array whose rows are the selected row spans stacked in order, so
        /// with visibleRowsOnly hidden rows are left out rather than left blank. Example: spans 2–3
        /// and 6–6 over columns B:C give a 3×2 array holding sheet rows 2, 3 and 6 in array rows 1,
        /// 2 and 3. A null range returns null.
        /// </summary>
        private T[,] ConvertRangeToArray<T>(Range range, System.Func<Range, T> cellConverter, bool visibleRowsOnly)
        {
            if (range == null)
            {
                return null;
            }

            // Without visibility filtering, the spans come from parsing the range's own address.
            var rowRanges = visibleRowsOnly ? this.GetVisibleRowRanges(range) : ExcelUtilities.GetRowTuple(range.get_AddressLocal(true, true, XlReferenceStyle.xlA1, false)).ToList();
            var rowCount = rowRanges.Sum(ra => ra.End - ra.Start + 1);
            var columnCount = range.ColumnsCount();

            // Lower bounds of 1 in both dimensions, matching Excel's own arrays; callers must not
            // index from 0.
            var data = (T[,])Array.CreateInstance(typeof(T), new[] { rowCount, columnCount }, new[] { 1, 1 });

            int rowIndex = 1;

            using (_app.XlObject(() => range.Worksheet, out var worksheet))
            using (_app.XlObject(() => range.Columns, out var resultColumns))
            {
                var resultFirstColumnAsLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column);
                var resultLastColumnAsLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(range.Column + resultColumns.Count - 1);
                using (_app.XlObject(() => range.Rows, out var resultRows))

                    foreach (var rowRange in rowRanges)
                    {
                        // Each span is re-addressed on the worksheet using the range's first and
                        // last column letters, so every span covers the same columns.
                        var currentAreaFirstCellAddress = $"{resultFirstColumnAsLetter}{rowRange.Start}";
                        var currentAreaLastCellAddress = $"{resultLastColumnAsLetter}{rowRange.End}";
                        var currentAreaAddress = $"{currentAreaFirstCellAddress}:{currentAreaLastCellAddress}";

                        var currentAreaRowCount = rowRange.End - rowRange.Start + 1;

                        using (_app.XlObject(() => worksheet.Range[currentAreaAddress, Type.Missing], out var currentArea))
                        using (_app.XlRange(() => currentArea.Cells, out var currentAreaRange))
                            for (int currentAreaRow = 1; currentAreaRow <= currentAreaRowCount; currentAreaRow++)
                            {
                                for (int currentAreaColumn = 1; currentAreaColumn <= columnCount; currentAreaColumn++)
                                {
                                    int columnIndex = 0;
                                    int absoluteRow = 0;
                                    try
                                    {
                                        columnIndex = currentAreaRange[currentAreaRow, currentAreaColumn].Column;
                                        absoluteRow = currentAreaRange[currentAreaRow, currentAreaColumn].Row;

                                        data[rowIndex, currentAreaColumn] = cellConverter(currentAreaRange[currentAreaRow, currentAreaColumn]);
                                    }
                                    catch (System.Runtime.InteropServices.COMException ex)
                                    {
                                        var columnLetter = ExcelUtilities.ConvertColumnIndexToColumnLetter(columnIndex);

                                        // This particular COM error code becomes an ExcelException
                                        // naming the cell (column letter plus row) being read; any
                                        // other COM error is rethrown unchanged.
                                        if (ex.ErrorCode == -2147352566)
                                        {
                                            throw new ExcelException(string.Format(
                                                UiPath_Excel.ReadRange_OutOfPresentRangeException, $"{columnLetter}{absoluteRow}"), ex);
                                        }

                                        throw;
                                    }
                                }

                                // rowIndex keeps counting across all spans, so array rows stay
                                // contiguous even when sheet rows do not.
                                rowIndex += 1;
                            }
                    }
            }

            return data;
        }

        /// <summary>
        /// Maps an address to the range that is actually read. An empty address gives the whole
        /// used range. A single cell inside the used range (with extendSingleCell) gives the result
        /// of GetUsedDataStartingFromCell. A column or row address is trimmed by
        /// ResizeColumnOrRowRangesToUsedRange. Anything else is used as given. Metadata is null
        /// only when no range was produced, and the caller owns resultRange.
        /// </summary>
        private void IntersectWithUsedRange(string rangeAddress, Range usedRange, bool extendSingleCell, out Range resultRange, out ExcelMetadata excelMetadata)
        {
            bool isWholeRange = false;
            bool isEmptySheetUsedRange = false;

            /// Empty Range Address, Worksheet ReadRange Activity
            if (string.IsNullOrWhiteSpace(rangeAddress))
            {
                isWholeRange = true;
                resultRange = usedRange;
                // A blank sheet still reports A1 as its used range; the flag makes the counts zero
                // further down.
                isEmptySheetUsedRange = this.IsDefaultEmptySheetUsedRange(usedRange);
            }
            else
            {
                // Resolved on the current worksheet, so the caller must have selected the intended
                // sheet first.
                var cleanResultRange = _app.CurrentWorksheet.Range[rangeAddress];
                bool resultIsCleanRange = true;

                try
                {
                    /// Single Cell Address
                    if (extendSingleCell && _app.IsSingleCell(rangeAddress, cleanResultRange) && _app.IsCellWithinTheUsedRange(cleanResultRange, usedRange))
                    {
                        isWholeRange = true;
                        resultRange = _app.GetUsedDataStartingFromCell(rangeAddress, usedRange);
                        resultIsCleanRange = false;
                    }
                    /// Column/Row Address Or Column/Row Range Address
                    else if (ExcelUtilities.IsColumnAddress(rangeAddress) || ExcelUtilities.IsRowAddress(rangeAddress))
                    {
                        isEmptySheetUsedRange = this.IsDefaultEmptySheetUsedRange(usedRange);
                        resultRange = this.ResizeColumnOrRowRangesToUsedRange(usedRange, cleanResultRange);
                        resultIsCleanRange = false;
                    }
                    /// Cell Or Cell Range Address
                    else
                    {
                        resultRange = cleanResultRange;
                    }
                }
                finally
                {
                    // The clean range is released only when the result is a different COM object
                    if (!resultIsCleanRange)
                    {
                        WorkbookApplication.ReleaseAndClearComObject(ref cleanResultRange);
                    }
                }
            }

            if (resultRange != null)
            {
                excelMetadata = this.CreateExcelMetadataForRange(resultRange, isWholeRange);

                // Zero counts make both read paths return an empty array instead of one blank
                // cell; a plain cell address such as A1 never sets this flag.
                if (isEmptySheetUsedRange)
                {
                    excelMetadata.NumberOfColumns = 0;
                    excelMetadata.NumberOfRows = 0;
                }
            }
            else
            {
                excelMetadata = null;
            }
        }

        /// <summary>
        /// True only when the used range is exactly $A$1 and that cell's Value2 is null, which is
        /// how an untouched sheet's used range appears; a sheet holding data only in A1 returns
        /// false.
        /// </summary>
        private bool IsDefaultEmptySheetUsedRange(Range usedRange)
        {
            if (usedRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing] != "$A$1")
            {
                return false;
            }

            using (_app.XlRange(() => usedRange.Cells, out var usedRangeCells))
            {
                return usedRangeCells.Count == 1 && usedRangeCells[1, Type.Missing].Value2 == null;
            }
        }

        // O(n)
        private ListObject SearchTableByName(string tableName, out string sheetName)
        {
            // Scans the sheets of the current workbook in order, skipping entries that are not
            // Worksheets, and returns the first table whose name matches case-insensitively.
            // Non-matching ListObjects and every sheet object are released, but the match is
            // returned unreleased, so the caller must release it.
            sheetName = null;
            using (_app.XlObject(() => _app.CurrentWorkbook.Sheets, out var worksheets))
            {
                for (int i = 1; i <= worksheets.Count; i++)
                {
                    // Sheets can contain non-worksheet sheets, so each item is held as an untyped
                    // reference and type-checked before use.
                    var worksheetCOM = worksheets[i];

                    try
                    {
                        if (!(worksheetCOM is Worksheet))
                            continue;

                        var ws = (Worksheet)worksheetCOM;

                        using (_app.XlObject(() => ws.ListObjects, out var listObjectsInWorksheet))
                        {
                            for (int j = 1; j <= listObjectsInWorksheet.Count; j++)
                            {
                                ListObject listObj = listObjectsInWorksheet[j];

                                bool isTableMatched = false;
                                try
                                {
                                    if (string.Equals(listObj.Name, tableName, System.StringComparison.OrdinalIgnoreCase))
                                    {
                                        sheetName = ws.Name;
                                        isTableMatched = true;
                                        // sheetName is set before returning so the caller can
                                        // report which sheet holds the table.
                                        return listObj;
                                    }
                                }
                                finally
                                {
                                    // Release it only if the table hasn't matched
                                    if (!isTableMatched)
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(listObj);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Runs on the matching return too, after the sheet name has already been
                        // read.
                        if (worksheetCOM != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(worksheetCOM);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Serves the converter-based reads. It resolves the address against the current sheet's
        /// UsedRange, returns a zero-based 0×0 array when either metadata count is zero, and
        /// otherwise returns the one-based array from ConvertRangeToArray. Both COM ranges are
        /// released in finally.
        /// </summary>
        private T[,] InternalReadRange<T>(string rangeAddress, bool visibleOnly,
            bool extendSingleCell, System.Func<Microsoft.Office.Interop.Excel.Range, T> cellConverter, out ExcelMetadata excelMetadata)
        {
            Microsoft.Office.Interop.Excel.Range resultRange = null;
            Microsoft.Office.Interop.Excel.Range usedRange = null;

            try
            {
                usedRange = _app.CurrentWorksheet.UsedRange;
                IntersectWithUsedRange(rangeAddress, usedRange, extendSingleCell, out resultRange, out excelMetadata);

                // Covers the empty-sheet flag set by IntersectWithUsedRange, so a blank sheet
                // reads as no data.
                if (excelMetadata.NumberOfRows == 0 || excelMetadata.NumberOfColumns == 0)
                {
                    return new T[0, 0];
                }

                return this.ConvertRangeToArray(resultRange, cellConverter, visibleRowsOnly: visibleOnly);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadRangeException, rangeAddress), ex);
            }
            finally
            {
                if (resultRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(resultRange);
                if (usedRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedRange);
            }
        }

        /// <summary>
        /// DisplayValue uses Excel's displayed Text, so a column too narrow can yield '###'.
        /// RawValue uses the value's ToString. DisplayValueOnFix prefers the number behind an
        /// exponential-notation format and otherwise uses the user-friendly text. No option, or any
        /// other value, falls back to the user-friendly text. rangeAddress is captured for the
        /// UserFriendlyText calls.
        /// </summary>
        private System.Func<Microsoft.Office.Interop.Excel.Range, string> GetCellTextConverterFunc(string rangeAddress, ReadFormattingOptions? readFormattingOptions)
        {
            if (readFormattingOptions.HasValue)
            {
                switch (readFormattingOptions.Value)
                {
                    case ReadFormattingOptions.DisplayValue:
                        return cell => cell.Text?.ToString();

                    case ReadFormattingOptions.RawValue:
                        return cell => cell.Value?.ToString();

                    case ReadFormattingOptions.DisplayValueOnFix:
                        return cell => cell.GetUnderlyingNumberForExponentialNotationFormat()
                                        ?? cell.UserFriendlyText((object)cell.Value, _app.ExcelApp.ComObj, _app.WorksheetFunction, rangeAddress);

                    default:
                        break;
                }
            }

            return cell => cell.UserFriendlyText((object)cell.Value, _app.ExcelApp.ComObj, _app.WorksheetFunction, rangeAddress);
        }

        /// <summary>
        /// Resolves the address and checks for emptiness the same way InternalReadRange does, then
        /// reads the resolved range in one call through _app.ReadRange. That call's metadata is
        /// discarded in favour of the metadata from IntersectWithUsedRange.
        /// </summary>
        private object[,] ReadRangeRawValuesOptimized(string rangeAddress, bool extendSingleCell, out ExcelMetadata excelMetadata)
        {
            Microsoft.Office.Interop.Excel.Range resultRange = null;
            Microsoft.Office.Interop.Excel.Range usedRange = null;

            try
            {
                usedRange = _app.CurrentWorksheet.UsedRange;
                IntersectWithUsedRange(rangeAddress, usedRange, extendSingleCell, out resultRange, out excelMetadata);

                if (excelMetadata.NumberOfRows == 0 || excelMetadata.NumberOfColumns == 0)
                {
                    return new object[0, 0];
                }

                // The address comes from the resolved range, so the bulk read covers the trimmed
                // or extended area rather than the caller's original address.
                var values = _app.ReadRange(resultRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, Type.Missing, Type.Missing], out var _);

                return values;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadRangeException, rangeAddress), ex);
            }
            finally
            {
                if (resultRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(resultRange);
                if (usedRange != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(usedRange);
            }
        }
    }
}
