/*
 * Wraps one Excel automation application and one workbook, and exposes sheet, range, table, pivot
 * table, macro, selection and save operations on them. The constructors and static factories get
 * an ExcelComAppWrapper from a COM app manager and apply macro security. InternalOpenWorkbook then
 * either reuses an open workbook whose path matches or creates and opens one. CurrentWorksheet is
 * assigned only by SetSheet, so SetSheet must run before any range or table method that reads it.
 * Most changing methods end with AutoSaveWorkbook, and COM objects are mostly taken through
 * XlObject/XlRange so a using block releases them. CloseWorkbook and Dispose release the sheet,
 * the workbook and the app wrapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Excel.Properties;
using UiPath.Shared.Desktop;

namespace UiPath.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// The finalizer and Dispose both reach CloseWorkbook, and the disposedValue flag keeps that
    /// from happening twice on one instance.
    /// </summary>
    public class WorkbookApplication : Workbook, IDisposable
    {
        /// <summary>
        /// Fixed at construction; AutoSaveWorkbook saves only when this is true, while SaveWorkbook
        /// saves regardless.
        /// </summary>
        private readonly bool _autoSave;
        /// <summary>
        /// GetEditPasswordParameter cuts edit passwords to at most this many characters before
        /// passing them to Workbooks.Open; a 20-character password is sent as its first 15.
        /// </summary>
        private const int MaxEditPasswordLength = 15;
        /// <summary>
        /// Filled lazily by the WorksheetFunction property and released in CloseExcelApp.
        /// </summary>
        private Excel.WorksheetFunction _worksheetFunction;
        /// <summary>
        /// Assigned only through the CurrentWorksheet setter, which releases the previous COM
        /// reference first; CloseSheet releases it directly.
        /// </summary>
        private Excel.Worksheet _currentWorksheet;
        /// <summary>
        /// Assigned through the CurrentWorkbook setter, which releases the old reference before
        /// storing the new one; CloseCurrentWorkbook releases it directly.
        /// </summary>
        private Excel.Workbook _currentWorkbook;
        /// <summary>
        /// The ComObj of this wrapper is the Excel application every call goes through;
        /// CloseExcelApp disposes the wrapper.
        /// </summary>
        internal ExcelComAppWrapper ExcelApp;
        private bool disposedValue;
        /// <summary>
        /// Decides whether CloseCurrentWorkbook calls Close(false) or only drops the reference.
        /// InternalOpenWorkbook copies it from args.CloseWorkbook, clears it when an already-open
        /// workbook is reused, and ForceClose sets it back to true.
        /// </summary>
        private bool _closeWorkbook = true;

        #region Sheets

        /// <summary>
        /// Returns every worksheet name, hidden ones included; chart sheets are left out because
        /// GetSheetsByVisibility filters with OfType&lt;Excel.Worksheet&gt;.
        /// </summary>
        public IEnumerable<string> GetSheets()
        {
            return GetSheetsByVisibility(false);
        }

        /// <summary>
        /// Keeps only worksheets whose Visible is xlSheetVisible, so both hidden and very hidden
        /// sheets are skipped.
        /// </summary>
        public IEnumerable<string> GetVisibleSheets()
        {
            return GetSheetsByVisibility(true);
        }

        #endregion

        #region Ranges and cells

        public void WriteRange(string range, DataTable data, bool includeHeaders)
        {
            // With no header and no rows there is nothing to write, so the method returns before
            // touching Excel and no autosave happens.
            if (!includeHeaders && data.Rows.Count == 0)
            {
                return;
            }

            try
            {
                // Rows go to Excel in blocks of this size, one Value assignment each. For 120,000
                // rows the loop flushes at i = 50001 and i = 100002, writing 50001, 50001 and then
                // 19998 rows.
                int batchSize = 50001;
                // A table without columns writes nothing but still reaches AutoSaveWorkbook.
                if (data.Columns.Count != 0)
                {
                    // Only the row and column of the first cell of this range are used as the
                    // write origin; its size does not limit the data.
                    Excel.Range startRange = CurrentWorksheet.Range[range];
                    // On an unprotected sheet the destination block, sized rows by columns with
                    // the header not counted, must be fully visible, otherwise
                    // FilteredDestinationRangeException is thrown before anything is written.
                    if (!CurrentWorksheet.ProtectContents)
                    {
                        EnsureAllCellsAreVisibleOrThrow(data, startRange);
                    }

                    int startRow = CurrentWorksheet.Range[range].Row;
                    if (includeHeaders)
                    {
                        // DataTable.Clone copies the schema without rows, so this writes a one-row
                        // array of column names.
                        WriteDataTable(startRange, startRow, data.Clone(), true);
                        // The data rows begin one row below the header.
                        startRow++;
                    }

                    DataTable batch = data.Clone();
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        // The flush comes before importing row i, so row i opens the next batch;
                        // startRow advances by the flushed row count so blocks stack without gaps.
                        if (i != 0 && i % batchSize == 0)
                        {
                            WriteDataTable(startRange, startRow, batch, false);
                            startRow += batch.Rows.Count;
                            batch.Dispose();
                            batch = data.Clone();
                        }
                        batch.ImportRow(data.Rows[i]);
                    }

                    // Writes the last, possibly partial, batch. With exactly 50001 rows no flush
                    // happens in the loop and the whole table is written here.
                    if (batch != null)
                    {
                        if (batch.Rows.Count > 0)
                        {
                            WriteDataTable(startRange, startRow, batch, false);
                        }
                        batch.Dispose();
                        // The start range is released once every block has been written.
                        ReleaseAndClearComObject(ref startRange);
                    }
                }
                AutoSaveWorkbook();
            }
            catch (OutOfMemoryException ex)
            {
                // Out-of-memory while building or writing a batch is reported with the table name
                // and target range.
                throw new ExcelException(string.Format(UiPath_Excel.WriteDataTableOutOfMemoryException, data.TableName, range), ex);
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.WriteDataTableAtRangeException, data.TableName, range), ex);
            }
        }

        public void AppendRange(DataTable data)
        {
            try
            {
                string startCell;
                Excel.Range usedRange = CurrentWorksheet.UsedRange;
                // The used range counts as empty when it has no cells, or one cell whose displayed
                // text is blank; new rows then start at A1.
                if (usedRange.Cells.Count == 0 || usedRange.Cells.Count == 1 && string.IsNullOrWhiteSpace(usedRange.Text as string))
                {
                    startCell = "A1";
                }
                else
                {
                    // Otherwise the rows go under the used range, starting in its first column:
                    // for B3:D10, if RowsCount returns the used range's row count, the row is 3 +
                    // 8 = 11 and the start cell is B11.
                    string column = ExcelUtilities.ConvertColumnIndexToColumnLetter(usedRange.Column);
                    string row = (usedRange.Row + RangeExtensionMethods.RowsCount(usedRange)).ToString();
                    startCell = column + row;
                }
                // No header row is written when appending, and WriteRange performs the autosave.
                WriteRange(startCell, data, false);
            }
            catch (COMException ex)
            {
                throw new ExcelException(ex);
            }
        }

        public void WriteCell(string cellAddress, string data)
        {
            try
            {
                // An empty address writes nothing and only triggers the autosave.
                if (string.IsNullOrEmpty(cellAddress))
                {
                    AutoSaveWorkbook();
                }
                else
                {
                    Excel.Range cellRange;
                    using (XlRange(() => CurrentWorksheet.Range[cellAddress], out cellRange, cellAddress))
                    {
                        // A locked cell on a protected sheet is refused before Excel is asked to
                        // write it.
                        if (CurrentWorksheet.ProtectContents && cellRange.Locked)
                        {
                            throw new ExcelException(UiPath_Excel.LockedRangeException);
                        }
                        // The value is always written as a string, under the WriteRange context
                        // with the data as its parameter.
                        ExcelContextHelper.Execute(() => { cellRange.Value = data; }, ExcelContext.WriteRange, new object[] { data });
                    }
                    // Saving happens after the using block has released the cell range.
                    AutoSaveWorkbook();
                }
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.WriteCellException, cellAddress), ex);
            }
        }

        public object[,] ReadRange(string address, bool preserveFormat, out bool isWholeRange)
        {
            Excel.Range range = null;
            try
            {
                isWholeRange = false;
                // A blank address reads the whole used range and reports isWholeRange.
                if (string.IsNullOrWhiteSpace(address))
                {
                    isWholeRange = true;
                    range = CurrentWorksheet.UsedRange;
                }
                else
                {
                    range = CurrentWorksheet.Range[address];
                    Excel.Range usedRange;
                    using (XlRange(() => CurrentWorksheet.UsedRange, out usedRange))
                    {
                        // A single-cell address no further right or down than the used range's
                        // last row and column is widened to a block from that cell to the used
                        // range's bottom-right corner: with used range A1:D20, "B5" becomes
                        // B5:D20.
                        if (IsSingleCell(address, range) && IsCellWithinTheUsedRange(range, usedRange))
                        {
                            isWholeRange = true;
                            // The single-cell range is released before the variable is pointed at
                            // the widened range, which the finally block then releases.
                            ReleaseAndClearComObject(ref range);
                            range = GetUsedDataStartingFromCell(address, usedRange);
                        }
                    }
                }

                // A one-cell result comes back as an empty 0x0 array when the cell has no value,
                // so callers can tell a blank cell from data.
                if (range.Count == 1)
                {
                    if (range.Value == null)
                    {
                        return new object[0, 0];
                    }
                    // The array is created with lower bounds of 1 so that [1,1] addresses it the
                    // same way as the arrays ExtractRangeTo2DArray returns.
                    object[,] singleValue = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                    singleValue[1, 1] = AreaHelper.ExtractRangeTo2DArray<object>(range, preserveFormat)[1, 1];
                    return singleValue;
                }
                return AreaHelper.ExtractRangeTo2DArray<object>(range, preserveFormat);
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadRangeException, address), ex);
            }
            finally
            {
                // Releases whichever range was read; the used range taken above is released by its
                // own using block.
                ReleaseAndClearComObject(ref range);
            }
        }

        public object[,] ReadRange(string range, out bool isWholeRange)
        {
            return ReadRange(range, false, out isWholeRange);
        }

        public object[,] ReadFilteredRange(string range, bool preserveFormat, out bool isWholeRange)
        {
            Excel.Range xlRange = null;
            Excel.Areas areas = null;
            try
            {
                isWholeRange = false;
                // A blank range reads the used range; a used range that is one empty cell gives an
                // empty 0x0 array.
                if (string.IsNullOrWhiteSpace(range))
                {
                    isWholeRange = true;
                    xlRange = CurrentWorksheet.UsedRange;
                    if (xlRange.Count == 1 && xlRange.Value == null)
                    {
                        return new object[0, 0];
                    }
                }
                else
                {
                    xlRange = CurrentWorksheet.Range[range];
                    // A single-cell address is taken as the top-left corner and widened to the
                    // sheet's last used cell, for example "B2" to B2 through the cell
                    // SpecialCells(xlCellTypeLastCell) returns.
                    if (xlRange.Cells.Count <= 1)
                    {
                        isWholeRange = true;
                        xlRange = CurrentWorksheet.Range[range, CurrentWorksheet.UsedRange.SpecialCells(Excel.XlCellType.xlCellTypeLastCell)];
                    }
                }

                // Only visible cells are kept, so rows and columns hidden by a filter drop out of
                // the result.
                xlRange = xlRange.SpecialCells(Excel.XlCellType.xlCellTypeVisible);
                areas = xlRange.Areas;
                // Filtering can split the visible cells into several areas; BuildFromAreas joins
                // them into one array, and a single area is read directly.
                if (areas.Count > 1)
                {
                    return AreaHelper.BuildFromAreas<object>(areas, preserveFormat, null);
                }
                return AreaHelper.ExtractRangeTo2DArray<object>(xlRange, preserveFormat);
            }
            catch (COMException ex)
            {
                throw new ExcelException(ex);
            }
            finally
            {
                // Areas is released before the range it was taken from.
                ReleaseAndClearComObject(ref areas);
                ReleaseAndClearComObject(ref xlRange);
            }
        }

        public T ReadCell<T>(string range, bool preserveFormat)
        {
            try
            {
                Excel.Range cell = CurrentWorksheet.Range[range];
                using (ComObjectExtensions.DisposeWithReleaseComObject(cell))
                {
                    // Only the top-left cell's value is read and cast to T; a value that does not
                    // cast throws InvalidCastException, which the COMException handler does not
                    // wrap.
                    return (T)AreaHelper.ExtractRangeTo2DArray<object>(cell, preserveFormat)[1, 1];
                }
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadCellException, range), ex);
            }
        }

        public T ReadCell<T>(string range)
        {
            return ReadCell<T>(range, false);
        }

        public string ReadCellFormula(string range)
        {
            try
            {
                // Only the first cell of the range is checked. A formula such as "=SUM(A1:A3)" is
                // returned as "SUM(A1:A3)" with the leading character removed; a cell without a
                // formula gives an empty string.
                if (CurrentWorksheet.Range[range][1, 1].HasFormula())
                {
                    return CurrentWorksheet.Range[range][1, 1].Formula.Substring(1);
                }
                return string.Empty;
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadCellException, range), ex);
            }
        }

        public Color GetCellColor(string cell)
        {
            try
            {
                var color = CurrentWorksheet.Range[cell].Interior.Color;
                // Excel gives the fill as an OLE color integer with red in the low byte; FromOle
                // turns it into a Color, so 255 becomes pure red.
                return ColorTranslator.FromOle((int)color);
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadCellColorException, cell), ex);
            }
        }

        public void SetRangeColor(string range, Color inputColor)
        {
            try
            {
                // ToOle converts the Color back to Excel's OLE integer, and the whole range gets
                // the same fill.
                CurrentWorksheet.Range[range].Interior.Color = ColorTranslator.ToOle(inputColor);
                AutoSaveWorkbook();
            }
            catch (COMException ex)
            {
                throw new ExcelException(ex);
            }
        }

        public object[] ReadEntireRow(string startCell, bool preserveFormat)
        {
            try
            {
                // The address may be a single cell or a span. Only the part before ':' counts, and
                // its digits give the row: "B4:F4" yields first cell "B4" and row 4.
                string[] parts = startCell.Split(':');
                string firstCell = startCell;
                int row = 1;
                if (parts.Length != 0)
                {
                    row = int.Parse(new string(parts[0].Where(char.IsDigit).ToArray()));
                    firstCell = parts[0];
                }

                Excel.Range startRange = CurrentWorksheet.Range[firstCell];
                // The used range address is split to find its last column: "$A$1:$H$20" gives
                // "$H$20", and splitting that on '$' leaves "H" at index 1.
                string[] usedAddressParts = CurrentWorksheet.UsedRange.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing).Split(':');
                string lastColumn = usedAddressParts[usedAddressParts.Length - 1]?.Split('$')[1];
                Excel.Range rowEndCell = CurrentWorksheet.Range[lastColumn + row.ToString()];
                // If the cell in that column on the chosen row is empty, End(xlToLeft) moves to
                // the nearest non-blank cell to its left, so trailing blanks are trimmed.
                Excel.Range lastCell = rowEndCell.Value != null ? rowEndCell : rowEndCell.End[Excel.XlDirection.xlToLeft];
                Excel.Range rowRange = CurrentWorksheet.Range[startRange, lastCell];

                object[,] values = null;
                using (ComObjectExtensions.DisposeWithReleaseComObject(rowRange))
                {
                    values = AreaHelper.ExtractRangeTo2DArray<object>(rowRange, preserveFormat);
                }

                // Casting the 2D array flattens it in row order into one array, and a null result
                // becomes an empty array.
                return values?.Cast<object>().ToArray() ?? new object[0];
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadRowException, startCell), ex);
            }
        }

        public object[] ReadEntireRow(string startCell)
        {
            return ReadEntireRow(startCell, false);
        }

        public object[] ReadEntireColumn(string startCell, bool preserveFormat)
        {
            try
            {
                Excel.Range startRange = CurrentWorksheet.Range[startCell];
                // The column letters are taken from the start cell, so "AB12" reads column AB.
                string column = new string(startCell.Where(char.IsLetter).ToArray());
                Excel.Range bottomCell = CurrentWorksheet.Range[column + CurrentWorksheet.Rows.Count.ToString()];
                // Starts from the sheet's last row in that column and, when that cell is empty,
                // End(xlUp) jumps to the last non-blank cell above it. If that cell is above the
                // start, Excel's Range spans upward, so start C10 with data ending at C5 reads
                // C5:C10.
                Excel.Range lastCell = bottomCell.Value != null ? bottomCell : bottomCell.End[Excel.XlDirection.xlUp];
                Excel.Range columnRange = CurrentWorksheet.Range[startRange, lastCell];

                object[,] values = null;
                using (ComObjectExtensions.DisposeWithReleaseComObject(columnRange))
                {
                    // A one-cell range returns its single value, null included.
                    if (1 == columnRange.Count)
                    {
                        return new object[] { AreaHelper.ExtractRangeTo2DArray<object>(columnRange, preserveFormat)[1, 1] };
                    }
                    values = AreaHelper.ExtractRangeTo2DArray<object>(columnRange, preserveFormat);
                }

                // Empty cells are dropped, so the result holds no nulls and positions inside the
                // column are not kept.
                return values?.Cast<object>().Where(cellValue => cellValue != null).ToArray();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ReadColumnException), ex);
            }
        }

        public object[] ReadEntireColumn(string startCell)
        {
            return ReadEntireColumn(startCell, false);
        }

        #endregion

        #region Macros

        public object InvokeVBA(string codeFilePath, string entryMethodName, IEnumerable<object> entryMethodParams)
        {
            try
            {
                // The macro code is imported into a new standard module of the workbook's VBA
                // project; a relative codeFilePath is resolved against the process's current
                // directory.
                Microsoft.Vbe.Interop.VBComponent module = CurrentWorkbook.VBProject.VBComponents.Add(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_StdModule);
                module.CodeModule.AddFromFile(Path.GetFullPath(codeFilePath));
                object result = null;
                try
                {
                    // The finally block removes the temporary module even when the macro fails, so
                    // the workbook is left without the imported code.
                    result = ExecuteMacro(entryMethodName, entryMethodParams);
                }
                finally
                {
                    CurrentWorkbook.VBProject.VBComponents.Remove(module);
                }
                // The autosave happens only after the module has been removed, and only when the
                // macro returned normally.
                AutoSaveWorkbook();
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public object RunMacro(string macroName, IEnumerable<object> macroParameters)
        {
            try
            {
                // Exceptions from the macro pass through unchanged, and no autosave runs in that
                // case.
                object result = ExecuteMacro(macroName, macroParameters);
                AutoSaveWorkbook();
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Tables

        public void SortTable(string tableName, string columnName, OrderType orderType)
        {
            // GetTable and GetColumn throw their own ExcelException for a missing table or column;
            // that happens before the try, so the sort message is not used.
            Excel.ListObject table = GetTable(tableName);
            Excel.ListColumn column = GetColumn(columnName, table);
            try
            {
                Excel.XlSortOrder sortOrder = orderType == OrderType.Ascending ? Excel.XlSortOrder.xlAscending : Excel.XlSortOrder.xlDescending;
                // The whole table range is sorted on the one column, with xlYes so Excel keeps the
                // header row out of the sort.
                table.Range.Sort(column, sortOrder, Type.Missing, Type.Missing, sortOrder, Type.Missing, sortOrder, Excel.XlYesNoGuess.xlYes, Type.Missing, Type.Missing, Excel.XlSortOrientation.xlSortColumns, Excel.XlSortMethod.xlPinYin, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal, Excel.XlSortDataOption.xlSortNormal);
                AutoSaveWorkbook();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.SortTableException, tableName), ex);
            }
            finally
            {
                ReleaseAndClearComObject(ref table);
                ReleaseAndClearComObject(ref column);
            }
        }

        public void FilterTable(string tableName, string columnName, string[] filterOptions)
        {
            Excel.ListObject table = GetTable(tableName);
            Excel.ListColumn column = GetColumn(columnName, table);
            // AutoFilter needs the column's 1-based position within the table, not its position on
            // the sheet.
            int columnIndex = table.ListColumns[columnName].Index;
            try
            {
                if (filterOptions != null && filterOptions.Any())
                {
                    // Only rows whose value in that column is in filterOptions stay visible.
                    table.Range.AutoFilter(columnIndex, filterOptions, Excel.XlAutoFilterOperator.xlFilterValues);
                }
                else
                {
                    // With no options, AutoFilter is called without criteria, which removes any
                    // filter on that column.
                    table.Range.AutoFilter(columnIndex, Type.Missing, Excel.XlAutoFilterOperator.xlAnd);
                }
                AutoSaveWorkbook();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.FilterTableException, tableName), ex);
            }
            finally
            {
                ReleaseAndClearComObject(ref table);
                ReleaseAndClearComObject(ref column);
            }
        }

        public virtual void DeleteColumn(string tableName, string columnName)
        {
            Excel.ListObject table = GetTable(tableName);
            Excel.ListColumn column = GetColumn(columnName, table);
            try
            {
                // Deletes the column's whole range, header included, so the table narrows by one
                // column.
                column.Range.Delete();
                AutoSaveWorkbook();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.DeleteColumnException, columnName, tableName), ex);
            }
            finally
            {
                ReleaseAndClearComObject(ref table);
                ReleaseAndClearComObject(ref column);
            }
        }

        public void InsertColumn(string tableName, string columnName, int? position)
        {
            Execute(() =>
            {
                Excel.ListObject table;
                using (XlObject(() => GetTable(tableName), out table))
                {
                    // A duplicate name is refused before any change is made.
                    if (ColumnExists(columnName, table))
                    {
                        throw new ArgumentException(UiPath_Excel.ColumnExists);
                    }

                    Excel.ListColumns tableColumns;
                    using (XlObject(() => table.ListColumns, out tableColumns))
                    {
                        Func<Excel.ListColumn> addColumn;
                        // When position is missing or larger than the column count, the column is
                        // appended at the end.
                        if (!position.HasValue || position.Value > tableColumns.Count)
                        {
                            addColumn = () => tableColumns.Add(tableColumns.Count + 1);
                        }
                        else
                        {
                            // Otherwise the new column lands at position + 1, after the first
                            // position columns. In a five-column table, position 0 puts it first,
                            // 2 makes it the third, and 5 appends it.
                            addColumn = () => tableColumns.Add(position.Value + 1);
                        }

                        Excel.ListColumn newColumn;
                        using (XlObject(addColumn, out newColumn))
                        {
                            // Excel gives the added column a default header; it is replaced with
                            // the requested name.
                            newColumn.Name = columnName;
                        }
                    }
                    // The save happens inside the Table context, so a save failure is reported
                    // through that context too.
                    AutoSaveWorkbook();
                }
            }, ExcelContext.Table);
        }

        public void SelectRange(string range)
        {
            try
            {
                CurrentWorksheet.Range[range].Select();
            }
            catch (COMException ex)
            {
                throw new ExcelException(ex);
            }
        }

        public string GetTableRange(string tableName)
        {
            try
            {
                // Returns the table's A1 address after RemoveAbsoluteReference has processed it.
                return AddressExtensionMethods.RemoveAbsoluteReference(CurrentWorksheet.ListObjects[tableName].Range.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.TableRangeException, tableName), ex);
            }
        }

        public string GetPivotTableRange(string tableName)
        {
            try
            {
                // Only pivot tables on CurrentWorksheet are searched.
                var pivotTable = CurrentWorksheet.PivotTables()[tableName];
                // TableRange1 covers the pivot table body without its page fields; the
                // absolute-reference marker text is removed from the address.
                return pivotTable.TableRange1.Address.Replace(ExcelConstants.AbsoluteCellReference, string.Empty);
            }
            catch (COMException ex)
            {
                // This one COM error code is reported as a missing pivot table
                // (ArgumentException); every other COM error becomes ExcelException with the table
                // name.
                if (ex.ErrorCode == -2146827284)
                {
                    throw new ArgumentException(UiPath_Excel.PivotTableDoesNotExist, ex);
                }
                throw new ExcelException(string.Format(UiPath_Excel.TableRangeException, tableName), ex);
            }
        }

        public void DeleteRange(string range, bool shiftCells, ShiftOption shiftOption)
        {
            Excel.Range xlRange = null;
            try
            {
                xlRange = CurrentWorksheet.Range[range];
                using (ComObjectExtensions.DisposeWithReleaseComObject(xlRange))
                {
                    // Without shifting, only the contents are cleared and the cells keep their
                    // formatting.
                    if (shiftCells)
                    {
                        switch (shiftOption)
                        {
                            case ShiftOption.ShiftLeft:
                                xlRange.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);
                                break;
                            case ShiftOption.ShiftUp:
                                xlRange.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                                break;
                            case ShiftOption.EntireRow:
                                // Deletes every row the range touches, not just its cells;
                                // EntireColumn likewise removes whole columns.
                                xlRange.EntireRow.Delete(Excel.XlDeleteShiftDirection.xlShiftUp);
                                break;
                            case ShiftOption.EntireColumn:
                                xlRange.EntireColumn.Delete(Excel.XlDeleteShiftDirection.xlShiftToLeft);
                                break;
                        }
                    }
                    else
                    {
                        xlRange.ClearContents();
                    }
                }
                // An option outside the four listed does nothing, but the save still runs.
                AutoSaveWorkbook();
            }
            catch (COMException ex)
            {
                throw new ExcelException(ex);
            }
        }

        public void CopySheet(string destinationFile, string destinationSheet)
        {
            Excel.Workbook destinationWorkbook;
            bool releaseWorkbook = true;
            bool keepWorkbookOpen = false;
            // A blank destination copies inside the current workbook, which must be neither
            // released nor closed here.
            if (string.IsNullOrWhiteSpace(destinationFile))
            {
                destinationWorkbook = CurrentWorkbook;
                releaseWorkbook = false;
                keepWorkbookOpen = true;
            }
            else
            {
                destinationFile = Path.GetFullPath(destinationFile);
                if (File.Exists(destinationFile))
                {
                    // An open workbook with the same path is reused and kept open; otherwise the
                    // file is opened, and that workbook is closed after the copy.
                    destinationWorkbook = FindExistingWorkbook(destinationFile, ExcelApp.ComObj.Workbooks);
                    keepWorkbookOpen = destinationWorkbook != null;
                    if (destinationWorkbook == null)
                    {
                        destinationWorkbook = ExcelApp.ComObj.Workbooks.Open(destinationFile);
                    }
                }
                else
                {
                    // A missing file is created as a new workbook saved under that path, and it is
                    // closed with saving after the copy.
                    destinationWorkbook = ExcelApp.ComObj.Workbooks.Add();
                    ((Excel._Workbook)destinationWorkbook).SaveAs(destinationFile);
                }
            }

            try
            {
                Excel.Sheets sheets;
                using (SystemExtensions.DisposeWithReleaseComObject(destinationWorkbook.Sheets, out sheets))
                {
                    try
                    {
                        // The sheet is placed after the destination's last sheet, so
                        // sheets[sheets.Count] is the new copy when it is renamed.
                        CurrentWorksheet.Copy(Type.Missing, sheets[sheets.Count]);
                        if (!string.IsNullOrWhiteSpace(destinationSheet))
                        {
                            sheets[sheets.Count].Name = destinationSheet;
                        }

                        // When the destination is a different file, it is closed with saving if
                        // this call opened it, or only saved if it was already open. When it is
                        // the current workbook, the normal autosave rule applies instead.
                        if (destinationWorkbook.FullName != CurrentWorkbook.FullName)
                        {
                            if (!keepWorkbookOpen)
                            {
                                ((Excel._Workbook)destinationWorkbook).Close(true);
                            }
                            else
                            {
                                destinationWorkbook.Save();
                            }
                        }
                        else
                        {
                            AutoSaveWorkbook();
                        }
                    }
                    catch
                    {
                        // On failure, a workbook this call opened is closed without saving, so a
                        // half-finished copy does not reach disk.
                        if (destinationWorkbook.FullName != CurrentWorkbook.FullName && !keepWorkbookOpen)
                        {
                            ((Excel._Workbook)destinationWorkbook).Close(false);
                        }
                        throw;
                    }
                }
            }
            finally
            {
                // CurrentWorkbook is excluded from release because this object still owns that
                // reference.
                if (releaseWorkbook)
                {
                    Marshal.ReleaseComObject(destinationWorkbook);
                }
            }
        }

        public void CreateTable(string range, string tableName)
        {
            // Always treats the first row as headers and discards the table name that is returned.
            CreateTable(range, tableName, true);
        }

        public string CreateTable(string range, string tableName, bool hasHeaders)
        {
            // hasHeaders tells ListObjects.Add whether the first row of the range is the header
            // row.
            Excel.XlYesNoGuess addHeadersXlGuess = hasHeaders ? Excel.XlYesNoGuess.xlYes : Excel.XlYesNoGuess.xlNo;
            Excel.Range tableRange;
            using (XlRange(range, out tableRange))
            {
                Excel.ListObject table;
                using (XlObject(() => CurrentWorksheet.ListObjects.Add(Excel.XlListObjectSourceType.xlSrcRange, tableRange, Type.Missing, addHeadersXlGuess), out table))
                {
                    Execute(() =>
                    {
                        // A given name is applied to the new table; with no name, Excel's default
                        // name is read back so the caller learns it.
                        if (!ComObjectExtensions.IsNullOrEmpty(tableName))
                        {
                            table.Name = tableName;
                            return;
                        }
                        tableName = table.Name;
                    });
                }
            }
            // The returned name is the one given, or the default read from Excel when none was
            // given.
            AutoSaveWorkbook();
            return tableName;
        }

        #endregion

        #region Pivot tables

        public void CreatePivotTable(string sourceTableName, string destination, string pivotTableName)
        {
            Excel.ListObject sourceTable;
            // FindTable searches every worksheet for the source, while the destination range comes
            // from CurrentWorksheet.
            using (XlObject(() => FindTable(sourceTableName), out sourceTable, ExcelContext.Table))
            {
                Excel.Range destRange;
                using (XlRange(destination, out destRange))
                {
                    Excel.PivotCache pivotCache;
                    // The pivot cache is built from the source table's name as the data source, so
                    // the table can sit on any sheet.
                    using (XlObject(() => CurrentWorkbook.PivotCaches().Create(Excel.XlPivotTableSourceType.xlDatabase, sourceTableName), out pivotCache))
                    {
                        Excel.PivotTable pivotTable;
                        using (XlObject(() => pivotCache.CreatePivotTable(destRange, pivotTableName), out pivotTable, ExcelContext.CreatePivotTable))
                        {
                            // ShowValuesRow is set to false, which hides the extra Values row in
                            // the pivot table.
                            pivotTable.ShowValuesRow = false;
                            // Pivot field i is paired with source column i. Text fields become row
                            // fields and every other type is added as a data field, so a table of
                            // Region (text) and Sales (number) groups by Region and summarises
                            // Sales.
                            for (int i = 1; i <= sourceTable.ListColumns.Count; i++)
                            {
                                Excel.PivotField field;
                                using (XlObject<Excel.PivotField>(() => pivotTable.PivotFields(i), out field))
                                {
                                    if (Excel.XlPivotFieldDataType.xlText == field.DataType)
                                    {
                                        field.Orientation = Excel.XlPivotFieldOrientation.xlRowField;
                                        continue;
                                    }
                                    Execute(() => { pivotTable.AddDataField(field); });
                                }
                            }
                        }
                    }
                }
            }
            AutoSaveWorkbook();
        }

        public void RefreshPivotTable(string pivotTableName, bool refreshAllPivotTables = false)
        {
            // With refreshAllPivotTables and no name, every pivot cache in the workbook is
            // refreshed. A given name refreshes only that pivot table on the current sheet, even
            // when the flag is set.
            if (refreshAllPivotTables && ComObjectExtensions.IsNullOrEmpty(pivotTableName))
            {
                Excel.PivotCaches pivotCachesCollection;
                using (XlObject(() => CurrentWorkbook.PivotCaches(), out pivotCachesCollection))
                {
                    // Pivot caches are numbered from 1, and each one is released before the next
                    // is fetched.
                    for (int i = 1; i <= pivotCachesCollection.Count; i++)
                    {
                        Excel.PivotCache pivotCache;
                        using (XlObject(() => pivotCachesCollection.Item(i), out pivotCache))
                        {
                            ExecuteRefreshPivotCache(pivotCache);
                        }
                    }
                }
            }
            else
            {
                Excel.PivotTable pivotTable;
                using (XlPivot(pivotTableName, out pivotTable))
                {
                    Excel.PivotCache pivotCache;
                    using (XlObject(() => pivotTable.PivotCache(), out pivotCache))
                    {
                        ExecuteRefreshPivotCache(pivotCache);
                    }
                }
            }
            AutoSaveWorkbook();
        }

        private void ExecuteRefreshPivotCache(Excel.PivotCache pivotCache)
        {
            Execute(() =>
            {
                bool backgroundQueryDisabled = false;
                // A cache that refreshes as a background query is switched to foreground first, so
                // Refresh returns only after the data is updated and the autosave that follows
                // sees it.
                if (pivotCache.BackgroundQuery)
                {
                    try
                    {
                        // Some caches do not allow this property to change; that failure is
                        // ignored and the refresh runs with the cache's own setting.
                        pivotCache.BackgroundQuery = false;
                        backgroundQueryDisabled = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    pivotCache.Refresh();
                }
                finally
                {
                    // The background setting is put back only when this call changed it, and only
                    // after the refresh has finished or failed.
                    if (backgroundQueryDisabled)
                    {
                        try
                        {
                            pivotCache.BackgroundQuery = true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            });
        }

        public void FilterPivotTable(string pivotTableName, string columnName, IEnumerable<string> values, bool clearFilter)
        {
            Excel.PivotTable pivotTable;
            using (XlPivot(pivotTableName, out pivotTable))
            {
                Excel.PivotField pivotField;
                using (XlObject<Excel.PivotField>(() => pivotTable.PivotFields(columnName), out pivotField))
                {
                    // Clearing removes every filter on the field and ignores values.
                    if (clearFilter)
                    {
                        pivotField.ClearAllFilters();
                        AutoSaveWorkbook();
                        return;
                    }

                    Excel.CubeField cubeField;
                    using (XlObject(() => GetCubeField(pivotField), out cubeField))
                    {
                        // A field with a cube field comes from an OLAP source and is filtered by
                        // unique member names; any other field is filtered through its pivot
                        // items.
                        if (cubeField != null)
                        {
                            FilterPivotTable_ExternalSource(columnName, values, pivotField, cubeField);
                        }
                        else
                        {
                            FilterPivotTable_InternalSource(values, pivotField);
                        }
                    }
                }
            }
            AutoSaveWorkbook();
        }

        #endregion

        #region Range operations

        public string GetSelectedRange()
        {
            Excel.Range selection;
            // Selection is null here when the selection is not a cell range, for example a shape.
            using (XlRange(() => ExcelApp.ComObj.Selection as Excel.Range, out selection))
            {
                Excel.ProtectedViewWindow protectedViewWindow;
                using (XlObject(() => ExcelApp.ComObj.ActiveProtectedViewWindow, out protectedViewWindow))
                {
                    if (selection == null)
                    {
                        // When a protected view window is active, the message says the selection
                        // cannot be read from a protected workbook.
                        throw new ExcelException(protectedViewWindow == null ? UiPath_Excel.GetSelectedRangeException : UiPath_Excel.GetSelectionFromProtectedWorkbook_Error);
                    }
                    return AddressExtensionMethods.RemoveAbsoluteReference(selection.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
                }
            }
        }

        public Rectangle GetSelectedRangeBorder()
        {
            try
            {
                Excel.Range selection;
                using (XlRange(() => ExcelApp.ComObj.Selection as Excel.Range, out selection))
                {
                    if (selection == null)
                    {
                        throw new ExcelException(UiPath_Excel.GetSelectedRangeException);
                    }

                    Excel.Window activeWindow;
                    using (XlObject(() => ExcelApp.ComObj.ActiveWindow, out activeWindow))
                    {
                        Excel.Pane activePane;
                        using (XlObject(() => activeWindow.ActivePane, out activePane))
                        {
                            Excel.Range visibleRange;
                            using (XlObject(() => activePane.VisibleRange, out visibleRange))
                            {
                                // The monitor and DPI of the Excel window are read so the points
                                // Excel reports can be turned into screen pixels on that monitor.
                                IntPtr monitor = NativeMethods.MonitorFromWindow(new IntPtr(activeWindow.Hwnd), 2);
                                NativeMethods.NativeMonitorInfo monitorInfo = new NativeMethods.NativeMonitorInfo();
                                NativeMethods.GetMonitorInfo(monitor, monitorInfo);
                                int left = monitorInfo.Monitor.Left;
                                int top = monitorInfo.Monitor.Top;
                                // The DPI of the monitor holding point (0,0) is taken as the DPI
                                // that Excel's PointsToScreenPixels results are based on, and it
                                // is compared with the window's own DPI.
                                NativeMethods.GetDpiForMonitor(NativeMethods.MonitorFromPoint(new Point(0, 0), 2u), DpiType.Effective, out uint excelWrongDpiX, out uint excelWrongDpiY);
                                int excelWindowDpi = NativeMethods.GetDpiForWindow(new IntPtr(activeWindow.Hwnd));
                                // Zoom is a percentage, so a zoom of 125 gives a factor of 1.25.
                                double zoomFactor = ExcelApp.ComObj.ActiveWindow.Zoom / 100;

                                // A point is 1/72 inch: 72 points at 144 DPI and zoom 1 give 144
                                // pixels, and the result is truncated to an int.
                                int PointsToPixel(double points, double dpi)
                                {
                                    return (int)(points * dpi / 72d * zoomFactor);
                                }

                                // Converts an X pixel value from the primary monitor's DPI to the
                                // window's DPI. Equal DPIs leave it unchanged. A higher primary
                                // DPI rescales to a 96 base. Otherwise the value is taken relative
                                // to the monitor's left edge, converted back to points and then to
                                // pixels at the window DPI: primary 96, window 144, left 1920,
                                // zoom 1 and 2020 pixels give 100 px, 75 pt, 150 px, and 2070.
                                double ExcelPixelsWithWrongDpiToCorrectDpiX(double pixels)
                                {
                                    if (excelWrongDpiX == excelWindowDpi)
                                    {
                                        return pixels;
                                    }
                                    if (excelWrongDpiX > excelWindowDpi)
                                    {
                                        return (int)(pixels * 96d / excelWrongDpiX);
                                    }
                                    double offset = 0d;
                                    if (pixels > left)
                                    {
                                        pixels -= left;
                                        offset = left;
                                    }
                                    return PointsToPixel(pixels * 72d / excelWrongDpiX / zoomFactor, excelWindowDpi) + offset;
                                }

                                // The same conversion as for X, applied to Y and using the
                                // monitor's top edge as the offset.
                                double ExcelPixelsWithWrongDpiToCorrectDpiY(double pixels)
                                {
                                    if (excelWrongDpiY == excelWindowDpi)
                                    {
                                        return pixels;
                                    }
                                    if (excelWrongDpiY > excelWindowDpi)
                                    {
                                        return (int)(pixels * 96d / excelWrongDpiY);
                                    }
                                    double offset = 0d;
                                    if (pixels > top)
                                    {
                                        pixels -= top;
                                        offset = top;
                                    }
                                    return PointsToPixel(pixels * 72d / excelWrongDpiY / zoomFactor, excelWindowDpi) + offset;
                                }

                                // The pane's visible top-left is converted to screen pixels, and
                                // the selection's offset from it, measured in points, is added at
                                // the window DPI.
                                double visibleLeft = ExcelPixelsWithWrongDpiToCorrectDpiX(activePane.PointsToScreenPixelsX(visibleRange.Left));
                                double screenLeft = visibleLeft + PointsToPixel(selection.Left - visibleRange.Left, excelWindowDpi);
                                double visibleTop = ExcelPixelsWithWrongDpiToCorrectDpiY(activePane.PointsToScreenPixelsY(visibleRange.Top));
                                double screenTop = visibleTop + PointsToPixel(selection.Top - visibleRange.Top, excelWindowDpi);

                                // Width and height use the same points-to-pixels conversion as the
                                // offsets.
                                return new Rectangle
                                {
                                    X = (int)screenLeft,
                                    Y = (int)screenTop,
                                    Width = PointsToPixel(selection.Width, excelWindowDpi),
                                    Height = PointsToPixel(selection.Height, excelWindowDpi)
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failure above, including a selection that is not a range, gives Rectangle.Empty
            // instead of an exception.
            return Rectangle.Empty;
        }

        public string GetWorkbookSheet(int index)
        {
            // The index is 0-based over all worksheets, hidden ones included; an index out of
            // range throws from ElementAt.
            return GetSheets().ElementAt(index);
        }

        public void AutoFillRange(string srcRange, string destRange)
        {
            Excel.Range rangeSource;
            Excel.Range rangeDestination;
            using (XlRange(srcRange, out rangeSource))
            {
                using (XlRange(destRange, out rangeDestination))
                {
                    // Excel's AutoFill with xlFillDefault extends the source pattern into the
                    // destination.
                    Execute(() => { rangeSource.AutoFill(rangeDestination, Excel.XlAutoFillType.xlFillDefault); });
                }
            }
            AutoSaveWorkbook();
        }

        public virtual void AddRemoveColumns(int position, int noColumns, bool add)
        {
            // position is a 1-based column index. The same index is used on every pass, so
            // deleting three columns at 2 removes columns 2, 3 and 4, and inserting pushes
            // existing columns to the right.
            AddRemoveCells(() => CurrentWorksheet.Columns[position], noColumns, add);
            AutoSaveWorkbook();
        }

        public void AddRemoveRows(int position, int noRows, bool add)
        {
            // Rows are handled the same way as columns, with a 1-based index reused on each pass.
            AddRemoveCells(() => CurrentWorksheet.Rows[position], noRows, add);
            AutoSaveWorkbook();
        }

        public string LookupRange(string searchRange, string value)
        {
            Excel.Range range;
            // A blank searchRange searches the whole used range.
            using (XlRange(() => ComObjectExtensions.IsNullOrEmpty(searchRange) ? CurrentWorksheet.UsedRange : CurrentWorksheet.Range[searchRange], out range))
            {
                Excel.Range lastCell;
                // The search starts after the range's last cell, so with xlNext it wraps and the
                // first cell is checked first. The match options that are not passed are left to
                // Excel's current find settings.
                using (XlRange(() => range.get_Item(range.Count, Type.Missing) as Excel.Range, out lastCell))
                {
                    Excel.Range foundCell;
                    using (XlRange(() => range.Find(value, lastCell, SearchDirection: Excel.XlSearchDirection.xlNext), out foundCell))
                    {
                        // Returns the first match's address with RemoveAbsoluteReference applied,
                        // or null when nothing is found.
                        return foundCell != null
                            ? AddressExtensionMethods.RemoveAbsoluteReference(foundCell.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing))
                            : null;
                    }
                }
            }
        }

        public void RemoveDuplicatesRange(string range)
        {
            Excel.Range searchRange;
            object[] columnIndexes;
            using (XlRange(range, out searchRange))
            {
                // Every column of the range is listed, so a row is removed only when it equals
                // another row in all columns: three columns give {1, 2, 3}.
                columnIndexes = new object[searchRange.Columns.Count];
                for (int i = 0; i < searchRange.Columns.Count; i++)
                {
                    columnIndexes[i] = i + 1;
                }
                // xlNo makes Excel treat the first row as data rather than a header, so it can be
                // removed as a duplicate too.
                Execute(() => { searchRange.RemoveDuplicates(columnIndexes, Excel.XlYesNoGuess.xlNo); }, ExcelContext.RemoveDuplicates, new object[] { range });
            }
            AutoSaveWorkbook();
        }

        public void CopyPasteRange(string sourceRange, string destinationSheet, string destinationCell, ExcelCopyOptions copyItems)
        {
            Excel.Range xSourceRange;
            using (XlRange(sourceRange, out xSourceRange))
            {
                Excel.Worksheet xDestinationSheet = null;
                try
                {
                    // An unknown sheet name is reported as ArgumentException instead of a COM
                    // error.
                    xDestinationSheet = CurrentWorkbook.Sheets[destinationSheet];
                }
                catch (COMException)
                {
                    throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
                }

                using (ComObjectExtensions.DisposeWithReleaseComObject(xDestinationSheet))
                {
                    Excel.Range xDestinationCell;
                    using (XlRange(() => xDestinationSheet.Range[destinationCell], out xDestinationCell, destinationCell))
                    {
                        Excel.Range xDestinationStartCell;
                        // Only the first cell of the destination is used as the paste origin,
                        // whatever size destinationCell has.
                        using (XlRange(() => xDestinationCell.get_Item(1, Type.Missing) as Excel.Range, out xDestinationStartCell))
                        {
                            xSourceRange.Copy(xDestinationStartCell);
                            // The pasted block has the source's size: source A1:C4 pasted at E10
                            // covers E10:G13 (10 + 4 − 1 and column 5 + 3 − 1).
                            int endRow = xDestinationStartCell.Row + xSourceRange.Rows.Count - 1;
                            int endColumn = xDestinationStartCell.Column + xSourceRange.Columns.Count - 1;

                            Excel.Range xDestinationEndCell;
                            using (XlRange(() => xDestinationSheet.Cells[endRow, endColumn], out xDestinationEndCell))
                            {
                                Excel.Range pastedRange;
                                using (XlRange(() => xDestinationSheet.Range[xDestinationStartCell, xDestinationEndCell], out pastedRange))
                                {
                                    // After a full copy, the parts not chosen in copyItems are
                                    // stripped from the pasted block.
                                    ClearValuesAndFormatting(pastedRange, copyItems);
                                }
                            }
                        }
                    }
                }
            }
            AutoSaveWorkbook();
        }

        #endregion

        #region Saving

        public void SaveWorkbook()
        {
            try
            {
                // Saves even when autosave is off; only COM errors are wrapped, so the
                // NotSupportedException for read-only files passes through.
                SaveWorkbookInternal();
            }
            catch (COMException ex)
            {
                throw new ExcelException(UiPath_Excel.SaveWorkbookException, ex);
            }
        }

        /// <summary>
        /// Derived classes can change how automatic saves work without changing explicit
        /// SaveWorkbook.
        /// </summary>
        protected virtual void AutoSaveWorkbookInternal()
        {
            SaveWorkbookInternal();
        }

        protected virtual void SaveWorkbookInternal()
        {
            // A read-only workbook cannot be saved in place. It is saved under the first free name
            // "name(n).ext" in the same folder, then NotSupportedException reports both paths, so
            // the caller learns where the data went.
            if (CurrentWorkbook?.ReadOnly ?? false)
            {
                string fullName = CurrentWorkbook.FullName;
                string folder = CurrentWorkbook.Path;
                string fileName = Path.GetFileNameWithoutExtension(fullName);
                string extension = Path.GetExtension(fullName);
                int index = 1;
                string newFilePath;
                do
                {
                    // The index is incremented after use: for Report.xlsx, if Report(1).xlsx
                    // exists, Report(2).xlsx is chosen.
                    newFilePath = folder + "\\" + fileName + "(" + index++ + ")" + extension;
                }
                while (File.Exists(newFilePath));

                ((Excel._Workbook)CurrentWorkbook).SaveAs(newFilePath);
                throw new NotSupportedException(string.Format(UiPath_Excel.FileReadOnlySavedAs, fullName, newFilePath));
            }
            // Nothing happens when no workbook is open.
            CurrentWorkbook?.Save();
        }

        #endregion

        #region Helpers

        internal bool IsSingleCell(string originalAddress, Excel.Range targetRange)
        {
            Excel.Range cells;
            using (XlRange(() => targetRange.Cells, out cells))
            {
                // Needs at most one cell and no ':' in the address, so "A1:A1" is not treated as a
                // single cell even though it has one cell.
                return cells.CountLarge <= 1 && originalAddress.Split(':').Count() == 1;
            }
        }

        internal bool IsCellWithinTheUsedRange(Excel.Range cellRange, Excel.Range usedRange)
        {
            int lastColumn;
            int lastRow;
            Excel.Range columns;
            using (XlRange(() => usedRange.Columns, out columns))
            {
                lastColumn = usedRange.Column + columns.Count - 1;
            }
            Excel.Range rows;
            using (XlRange(() => usedRange.Rows, out rows))
            {
                lastRow = usedRange.Row + rows.Count - 1;
            }
            // Checks only that the cell is no further down or right than the used range's last row
            // and column; with used range C3:F10, A1 passes too.
            return cellRange.Row <= lastRow && cellRange.Column <= lastColumn;
        }

        internal Excel.Range GetUsedDataStartingFromCell(string cellAddress, Excel.Range usedRange)
        {
            Excel.Range usedRangeLocal = usedRange;
            Excel.Range cells;
            Excel.Range rows;
            Excel.Range columns;
            Excel.Range lastCell;
            using (XlRange(() => usedRangeLocal.Cells, out cells))
            {
                using (XlRange(() => usedRangeLocal.Rows, out rows))
                {
                    using (XlRange(() => usedRangeLocal.Columns, out columns))
                    {
                        // Indexes the used range's own Cells with its row and column counts to
                        // reach its bottom-right corner; the returned range spans from cellAddress
                        // to that corner and the caller owns it.
                        using (XlRange(() => cells[rows.Count, columns.Count], out lastCell))
                        {
                            return CurrentWorksheet.Range[cellAddress, lastCell];
                        }
                    }
                }
            }
        }

        private void EnsureAllCellsAreVisibleOrThrow(DataTable data, Excel.Range startRange)
        {
            if (data.Rows.Count > 0)
            {
                Excel.Range range;
                // The block matches what WriteRange will write: data rows by data columns starting
                // at startRange.
                using (XlObject(() => startRange.Resize[data.Rows.Count, data.Columns.Count], out range))
                {
                    Excel.Range visibleRange;
                    using (XlObject(() => range.SpecialCells(Excel.XlCellType.xlCellTypeVisible), out visibleRange))
                    {
                        // If any row or column inside the block is hidden, the visible cells form
                        // a different address, such as two areas around a hidden row 5 in A1:C10,
                        // so the addresses differ and the write is refused.
                        if (range.get_AddressLocal(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) != visibleRange.get_AddressLocal(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing))
                        {
                            throw new ExcelException(UiPath_Excel.FilteredDestinationRangeException);
                        }
                    }
                }
            }
        }

        private IEnumerable<string> GetSheetsByVisibility(bool mustBeVisible = false)
        {
            try
            {
                // Raised as InvalidOperationException, which the COMException handler does not
                // wrap.
                if (ExcelApp == null || CurrentWorkbook == null)
                {
                    throw new InvalidOperationException(UiPath_Excel.WorkbookNotSetOrClosed);
                }

                IEnumerable<string> sheetNames;
                if (mustBeVisible)
                {
                    // A null Sheets gives a null query, which is passed to EmptyIfNull.
                    sheetNames = CurrentWorkbook.Sheets?.OfType<Excel.Worksheet>()
                        .Where(ws => ws.Visible == Excel.XlSheetVisibility.xlSheetVisible)
                        .Select(ws => ws.Name);
                }
                else
                {
                    sheetNames = CurrentWorkbook.Sheets?.OfType<Excel.Worksheet>()
                        .Select(ws => ws.Name);
                }
                return sheetNames.EmptyIfNull();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.SheetsRetrievalException), ex);
            }
        }

        private void FilterPivotTable_InternalSource(IEnumerable<string> values, Excel.PivotField pivotField)
        {
            void TryEnableFilterOptions(Excel.PivotField field)
            {
                try
                {
                    // Allowing several page items and showing "All" lets a page field take a
                    // multi-item filter; for fields where these settings fail, the error is
                    // ignored.
                    field.EnableMultiplePageItems = true;
                    field.CurrentPage = "All";
                }
                catch
                {
                }
            }

            void GetItemsVisibility(IEnumerable<string> filterValues, Excel.PivotItems items, out Dictionary<string, bool> itemsVisibility)
            {
                var visibility = new Dictionary<string, bool>();
                // Records each item's current visibility by name, so a filter that already exists
                // can be extended instead of replaced.
                for (int i = 1; i <= items.Count; i++)
                {
                    Excel.PivotItem item;
                    using (XlObject<Excel.PivotItem>(() => pivotField.PivotItems(i), out item))
                    {
                        visibility[item.Name] = item.Visible;
                    }
                }

                // Every requested value must be an item name, matched case-sensitively; one
                // unknown value aborts before any item changes.
                if (filterValues.FirstOrDefault(x => !visibility.ContainsKey(x)) != null)
                {
                    throw new ExcelException(UiPath_Excel.FilterPivotTable_FilterValueNotFoundException);
                }
                itemsVisibility = visibility;
            }

            bool anyValueFound = false;
            Excel.PivotItems pivotItems;
            using (XlObject<Excel.PivotItems>(() => pivotField.PivotItems(), out pivotItems))
            {
                GetItemsVisibility(values, pivotItems, out Dictionary<string, bool> itemsVisibility);
                // Read before anything changes, so it reflects the field's filter state as the
                // caller left it.
                bool wasFiltered = !pivotField.AllItemsVisible;
                TryEnableFilterOptions(pivotField);

                for (int i = 1; i <= pivotItems.Count; i++)
                {
                    Excel.PivotItem pivotItem;
                    using (XlObject<Excel.PivotItem>(() => pivotField.PivotItems(i), out pivotItem))
                    {
                        // One requested item is made visible first, because Excel does not allow a
                        // field to have no visible item while the others are being hidden.
                        if (values.Contains(pivotItem.Name))
                        {
                            pivotItem.Visible = true;
                            anyValueFound = true;
                            break;
                        }
                    }
                }

                if (anyValueFound)
                {
                    for (int i = 1; i <= pivotItems.Count; i++)
                    {
                        Excel.PivotItem pivotItem;
                        using (XlObject<Excel.PivotItem>(() => pivotField.PivotItems(i), out pivotItem))
                        {
                            // With no earlier filter, exactly the requested items stay visible.
                            // With an earlier filter, the requested items are added to those
                            // already shown: items A–D with only A shown and values {C} leave A
                            // and C visible.
                            bool isSelected = values.Contains(pivotItem.Name);
                            if (!wasFiltered)
                            {
                                pivotItem.Visible = isSelected;
                                continue;
                            }
                            pivotItem.Visible = isSelected || itemsVisibility[pivotItem.Name];
                        }
                    }
                }
            }
        }

        private void FilterPivotTable_ExternalSource(string columnName, IEnumerable<string> values, Excel.PivotField pivotField, Excel.CubeField cubeField)
        {
            void SetVisibleItems(Excel.PivotField field, IEnumerable<string> visibleItems)
            {
                try
                {
                    field.VisibleItemsList = visibleItems.ToArray();
                }
                catch (Exception e)
                {
                    // A COM error here means a value is not a valid member and becomes
                    // ExcelException; other exceptions are rethrown.
                    throw e is COMException ? new ExcelException(UiPath_Excel.FilterPivotTable_FilterValueNotFoundException, e) : e;
                }
            }

            bool IsFilterDefined(Excel.CubeField field)
            {
                bool isDefined = false;
                try
                {
                    // AllItemsVisible false means a filter is already set; if the property cannot
                    // be read, no filter is assumed.
                    isDefined = !field.AllItemsVisible;
                }
                catch
                {
                }
                return isDefined;
            }

            IEnumerable<string> ConstructValueForOLAPFilters(string column, IEnumerable<string> filterValues)
            {
                // OLAP members are filtered by unique name. For column
                // "[Product].[Category].[Category]" the prefix is "[Product].[Category]", so value
                // "Bikes" becomes "[Product].[Category].&[Bikes]"; names without ".[" are used
                // unchanged.
                int index = column.LastIndexOf(".[");
                if (index >= 0)
                {
                    string prefix = column.Substring(0, index);
                    return filterValues.Select(x => prefix + ".&[" + x + "]");
                }
                return filterValues;
            }

            void TrySetEnableFilterOptions(Excel.PivotField field, Excel.CubeField cube)
            {
                try
                {
                    // Multiple selection is enabled on the cube field so the visible-items list
                    // can hold more than one member; any failure is ignored.
                    cube.EnableMultiplePageItems = true;
                }
                catch
                {
                }
            }

            IEnumerable<string> GetVisibleItems(Excel.PivotField field)
            {
                var visibleItems = new List<string>();
                object visibleItemsList;
                using (XlObject<object>(() => field.VisibleItemsList, out visibleItemsList))
                {
                    if (visibleItemsList is Array items)
                    {
                        // The COM array's own bounds are used because it is not guaranteed to
                        // start at 0; only non-empty strings are kept.
                        for (int i = items.GetLowerBound(0); i <= items.GetUpperBound(0); i++)
                        {
                            if (items.GetValue(i) is string item && !ComObjectExtensions.IsNullOrEmpty(item))
                            {
                                visibleItems.Add(item);
                            }
                        }
                    }
                }
                return visibleItems;
            }

            TrySetEnableFilterOptions(pivotField, cubeField);
            bool filterDefined = IsFilterDefined(cubeField);
            IEnumerable<string> visibleValues = ConstructValueForOLAPFilters(columnName, values);
            // An existing filter is extended with the union of the current and new members, so
            // earlier selections stay and duplicates collapse.
            if (filterDefined)
            {
                IEnumerable<string> currentlyVisible = GetVisibleItems(pivotField);
                visibleValues = visibleValues.Union(currentlyVisible);
            }
            SetVisibleItems(pivotField, visibleValues);
        }

        internal static bool ColumnExists(string columnName, Excel.ListObject table)
        {
            Excel.ListColumn column = null;
            try
            {
                // Looking up a missing name throws COMException, which is read as "does not
                // exist".
                column = table.ListColumns[columnName];
                return true;
            }
            catch (COMException)
            {
                return false;
            }
            finally
            {
                ReleaseAndClearComObject(ref column);
            }
        }

        internal static void ReleaseAndClearComObject<T>(ref T o) where T : class
        {
            // The variable is passed by reference, so the helper can update the caller's
            // reference.
            MarshalHelpers.ReleaseAndClearComObject(ref o);
        }

        private object ExecuteMacro(string macroName, IEnumerable<object> macroParameters)
        {
            // The workbook is activated before Excel runs the macro.
            CurrentWorkbook.Activate();
            // Every unused slot is Type.Missing, so the macro sees those arguments as omitted. Run
            // below reads indexes 0 to 29, so MaxNumberOfMacroArguments must be at least 30, and
            // extra parameters beyond it are ignored.
            object[] args = Enumerable.Repeat(Type.Missing, ExcelConstants.MaxNumberOfMacroArguments).ToArray();
            if (macroParameters != null)
            {
                for (int i = 0; i < macroParameters.Count() && i < ExcelConstants.MaxNumberOfMacroArguments; i++)
                {
                    args[i] = macroParameters.ElementAt(i);
                }
            }

            return ((Excel._Application)ExcelApp.ComObj).Run(macroName,
                args[0], args[1], args[2], args[3], args[4], args[5], args[6], args[7], args[8], args[9],
                args[10], args[11], args[12], args[13], args[14], args[15], args[16], args[17], args[18], args[19],
                args[20], args[21], args[22], args[23], args[24], args[25], args[26], args[27], args[28], args[29]);
        }

        protected static Excel.ListColumn GetColumn(string columnName, Excel.ListObject table)
        {
            try
            {
                return table.ListColumns[columnName];
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.ColumnDoesNotExist, columnName), ex);
            }
        }

        internal Excel.ListObject GetTable(string tableName)
        {
            try
            {
                // Only tables on CurrentWorksheet are found here; FindTable searches all sheets.
                return CurrentWorksheet.ListObjects[tableName];
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.TableNotFound, tableName), ex);
            }
        }

        private void AddRemoveCells(Func<Excel.Range> func, int total, bool add)
        {
            // func is called again on every pass so each insert or delete acts on a fresh range at
            // the same index; zero or a negative total does nothing.
            while (total-- > 0)
            {
                Excel.Range range;
                using (XlRange(func, out range))
                {
                    Execute(add ? new Action(() => range.Insert()) : new Action(() => range.Delete()));
                }
            }
        }

        private void WriteDataTable(Excel.Range startRange, int startRow, DataTable newTable, bool includeHeaders = false)
        {
            object[,] excelData = FromDataTableToExcelData(newTable, includeHeaders);
            // The block starts at startRow in startRange's column, so callers control the row
            // while the column stays fixed.
            var startCell = CurrentWorksheet.Cells[startRow, startRange.Column];
            // Rows[n] and then Columns[m] relative to the start cell give the block's far corner:
            // start B5 with 3 rows and 4 columns ends at E7.
            var endCell = startCell.Rows[excelData.GetLength(0)];
            endCell = endCell.Columns[excelData.GetLength(1)];
            // The whole array goes to Excel in one Value assignment.
            CurrentWorksheet.Range[startCell, endCell].Value = excelData;
        }

        internal object[,] FromDataTableToExcelData(DataTable dataTable, bool IncludeColumnNames)
        {
            int columnCount = dataTable.Columns.Count;
            int rowCount = dataTable.Rows.Count;
            int rowOffset = 0;
            object[,] excelData;
            if (IncludeColumnNames)
            {
                // With names, row 0 holds the column names and data rows move down one through
                // rowOffset.
                excelData = new object[rowCount + 1, columnCount];
                for (int column = 0; column < columnCount; column++)
                {
                    excelData[0, column] = dataTable.Columns[column].ColumnName;
                }
                rowOffset = 1;
            }
            else
            {
                excelData = new object[rowCount, columnCount];
            }

            for (int row = 0; row < rowCount; row++)
            {
                for (int column = 0; column < columnCount; column++)
                {
                    object value = dataTable.Rows[row][column];
                    // Char values are stored as one-character strings; every other value is passed
                    // as is.
                    if (value is char character)
                    {
                        excelData[rowOffset + row, column] = character.ToString();
                    }
                    else
                    {
                        excelData[rowOffset + row, column] = value;
                    }
                }
            }
            return excelData;
        }

        internal void ClearValuesAndFormatting(Excel.Range range, ExcelCopyOptions copyItems)
        {
            // The whole-range shortcut is tried first, and only other combinations fall back to
            // the slower per-cell pass.
            if (!ClearValuesAndFormattingOptimized(range, copyItems))
            {
                ClearValuesAndFormattingNotOptimized(range, copyItems);
            }
        }

        private static bool ClearValuesAndFormattingOptimized(Excel.Range range, ExcelCopyOptions copyItems)
        {
            // A part is cleared when its flag is absent from copyItems.
            bool clearValues = !copyItems.HasFlag(ExcelCopyOptions.Value);
            bool clearFormulas = !copyItems.HasFlag(ExcelCopyOptions.Formula);
            bool clearCellFormat = !copyItems.HasFlag(ExcelCopyOptions.CellFormat);
            bool clearNumberFormat = !copyItems.HasFlag(ExcelCopyOptions.NumberFormat);

            // Values and formulas dropped with both formats kept is exactly ClearContents:
            // copyItems = CellFormat | NumberFormat takes this path.
            if (clearValues && clearFormulas && !clearCellFormat && !clearNumberFormat)
            {
                range.ClearContents();
                return true;
            }
            // Both formats dropped with values and formulas kept is exactly ClearFormats; any
            // other mix returns false.
            if (!clearValues && !clearFormulas && clearCellFormat && clearNumberFormat)
            {
                range.ClearFormats();
                return true;
            }
            return false;
        }

        private void ClearValuesAndFormattingNotOptimized(Excel.Range range, ExcelCopyOptions copyItems)
        {
            bool clearValues = !copyItems.HasFlag(ExcelCopyOptions.Value);
            bool clearFormulas = !copyItems.HasFlag(ExcelCopyOptions.Formula);
            bool clearCellFormat = !copyItems.HasFlag(ExcelCopyOptions.CellFormat);
            bool clearNumberFormat = !copyItems.HasFlag(ExcelCopyOptions.NumberFormat);

            Excel.Range cells;
            using (XlObject(() => range.Cells, out cells))
            {
                for (int i = 1; i <= cells.Count; i++)
                {
                    Excel.Range cell;
                    using (XlRange(() => cells[i], out cell))
                    {
                        if (clearValues)
                        {
                            // Constants are removed but a formula is put back, so formula cells
                            // keep their formula and constant cells end up empty.
                            object formula = cell.HasFormula ? cell.Formula : string.Empty;
                            cell.Value = null;
                            cell.Formula = formula;
                        }

                        // A formula is turned into a constant: its current value, or an empty
                        // string when values are also being cleared.
                        if (clearFormulas && cell.HasFormula)
                        {
                            object value = clearValues ? string.Empty : cell.Value;
                            cell.Formula = value;
                        }

                        if (clearCellFormat)
                        {
                            // Both number format strings are saved first because ClearFormats also
                            // resets the number format.
                            string numberFormat = cell.NumberFormat;
                            string numberFormatLocal = cell.NumberFormatLocal;
                            cell.ClearFormats();
                            if (!clearNumberFormat)
                            {
                                cell.NumberFormat = numberFormat;
                                cell.NumberFormatLocal = numberFormatLocal;
                            }
                            // The number-format step is skipped here because ClearFormats has
                            // already reset it to General.
                            continue;
                        }

                        if (clearNumberFormat)
                        {
                            // Only the number format is reset; other formatting stays.
                            cell.NumberFormat = "General";
                        }
                    }
                }
            }
        }

        private Excel.ListObject FindTable(string tableName)
        {
            // Worksheets are searched in sheet order and the first sheet holding a table with that
            // name wins.
            foreach (string sheet in GetSheets())
            {
                try
                {
                    Excel.Worksheet worksheet;
                    using (XlObject(() => (Excel.Worksheet)CurrentWorkbook.Sheets[sheet], out worksheet))
                    {
                        // The worksheet is released when the using block ends; the returned table
                        // reference belongs to the caller.
                        return worksheet.ListObjects[tableName];
                    }
                }
                catch (COMException)
                {
                }
            }
            throw new ExcelException(string.Format(UiPath_Excel.TableNotFound, tableName));
        }

        internal IDisposable XlObject<T>(Func<T> func, out T excelObject, ExcelContext context = ExcelContext.Generic, params object[] contextParameters) where T : class
        {
            // func runs under the given context, its result is handed out, and the returned
            // IDisposable releases that object, so the out variable is valid only inside the
            // caller's using block.
            return SystemExtensions.DisposeWithReleaseComObject(ExcelContextHelper.Execute(func, context, contextParameters), out excelObject);
        }

        internal IDisposable XlRange(string range, out Excel.Range excelRange)
        {
            return XlRange(() => CurrentWorksheet.Range[range], out excelRange, range);
        }

        internal IDisposable XlRange(Func<Excel.Range> func, out Excel.Range excelRange, string rangeAddress = null)
        {
            // With an address, failures are reported in the Range context with that address;
            // without one the Generic context is used.
            ExcelContext context = rangeAddress == null ? ExcelContext.Generic : ExcelContext.Range;
            return XlObject(func, out excelRange, context, rangeAddress ?? string.Empty);
        }

        internal IDisposable XlTable(string name, out Excel.ListObject excelTable)
        {
            return XlObject(() => CurrentWorksheet.ListObjects[name], out excelTable, ExcelContext.Table);
        }

        internal IDisposable XlChart(string sheetName, string chartName, out Excel.ChartObject excelChart)
        {
            Excel.ChartObjects chartObjects;
            using (XlObject<Excel.ChartObjects>(() => CurrentWorksheet.ChartObjects(), out chartObjects))
            {
                // Only charts on CurrentWorksheet are matched by exact name; sheetName appears
                // only in the error message.
                Excel.ChartObject chartObject = chartObjects.OfType<Excel.ChartObject>().FirstOrDefault(co => co.Name == chartName);
                if (chartObject != null)
                {
                    // The chart gets its own disposable, so it outlives the release of the chart
                    // collection.
                    return XlObject(() => chartObject, out excelChart);
                }
            }
            throw new ExcelException(string.Format(UiPath_Excel.WorkbookApplication_ChartNotFoundException, chartName, sheetName));
        }

        internal IDisposable XlPivot(string name, out Excel.PivotTable excelPivot)
        {
            // Looks only on CurrentWorksheet and reports failures in the PivotTable context.
            return XlObject<Excel.PivotTable>(() => CurrentWorksheet.PivotTables(name), out excelPivot, ExcelContext.PivotTable);
        }

        internal void Execute(Action action, ExcelContext context = ExcelContext.Generic)
        {
            ExcelContextHelper.Execute(action, context, Array.Empty<object>());
        }

        internal void Execute(Action action, ExcelContext context, params object[] contextParams)
        {
            ExcelContextHelper.Execute(action, context, contextParams);
        }

        internal static Excel.CubeField GetCubeField(Excel.PivotField pivotField)
        {
            try
            {
                // A field from a regular source can fail to return a cube field; any failure
                // becomes null, which FilterPivotTable reads as a non-OLAP source.
                return pivotField.CubeField;
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Properties

        internal Excel.WorksheetFunction WorksheetFunction
        {
            get
            {
                if (_worksheetFunction == null)
                {
                    // Fetched once from the application and cached until CloseExcelApp releases
                    // it.
                    _worksheetFunction = ExcelApp.ComObj.WorksheetFunction;
                }
                return _worksheetFunction;
            }
        }

        /// <summary>
        /// Set at the start of InternalOpenWorkbook and cleared by CloseWorkbook; SetSheet reads
        /// its Path for error messages.
        /// </summary>
        internal WorkbookArguments CurrentWorkbookInitArgs { get; private set; }

        internal void AutoSaveWorkbook()
        {
            // Every changing method calls this, so autoSave set to false leaves all saving to
            // SaveWorkbook.
            if (_autoSave)
            {
                AutoSaveWorkbookInternal();
            }
        }

        public Excel.Workbook CurrentWorkbook
        {
            get => _currentWorkbook;
            private set
            {
                // Releasing before storing keeps at most one reference held by this field.
                ReleaseAndClearComObject(ref _currentWorkbook);
                _currentWorkbook = value;
            }
        }

        public Excel.Worksheet CurrentWorksheet
        {
            get => _currentWorksheet;
            private set
            {
                ReleaseAndClearComObject(ref _currentWorksheet);
                _currentWorksheet = value;
            }
        }

        public bool Visible
        {
            // This is the whole application's visibility, so it affects every workbook open in
            // that Excel instance.
            get => ExcelApp.ComObj.Visible;
            set => ExcelApp.ComObj.Visible = value;
        }

        /// <summary>
        /// Workbook.Path is the containing folder without the file name; null when no workbook is
        /// set.
        /// </summary>
        public string FilePath => CurrentWorkbook?.Path;

        [Obsolete("Property WorkbookApplication.WorkbookAbnormallyClosed is not supported anymore and will throw a NotSupportedException")]
        public bool WorkbookAbnormallyClosed => throw new NotSupportedException("Property WorkbookApplication.WorkbookAbnormallyClosed not supported anymore");

        #endregion

        #region Opening and closing

        private bool IsSameUrl(string workbookPath, string fullName)
        {
            // Both strings must parse as absolute URIs; only the path parts are compared,
            // unescaped and case-insensitively, so "%20" matches a space and letter case is
            // ignored.
            return Uri.TryCreate(workbookPath, UriKind.Absolute, out Uri workbookUri)
                && Uri.TryCreate(fullName, UriKind.Absolute, out Uri fullNameUri)
                && Uri.Compare(workbookUri, fullNameUri, UriComponents.Path, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private Excel.Workbook FindExistingWorkbook(string workbookPath, Excel.Workbooks workbooks)
        {
            for (int i = 1; i <= workbooks.Count; i++)
            {
                Excel.Workbook workbook = workbooks[i];
                // A path matches either exactly or through IsSameUrl. The match is returned
                // unreleased and the caller owns it, while every workbook that does not match is
                // released.
                if (workbookPath == workbook.FullName || IsSameUrl(workbookPath, workbook.FullName))
                {
                    return workbook;
                }
                ReleaseAndClearComObject(ref workbook);
            }

            // Workbooks open in protected view are checked too, but only when IsOffice2010OrNewer
            // is true, and they match only by exact full name.
            if (ExcelInteropHelpers.IsOffice2010OrNewer(ExcelApp.ComObj))
            {
                Excel.ProtectedViewWindows protectedViewWindows = ExcelApp.ComObj.ProtectedViewWindows;
                for (int i = 1; i <= protectedViewWindows.Count; i++)
                {
                    Excel.ProtectedViewWindow protectedViewWindow = protectedViewWindows[i];
                    Excel.Workbook workbook = protectedViewWindow.Workbook;
                    ReleaseAndClearComObject(ref protectedViewWindow);
                    if (workbookPath == workbook.FullName)
                    {
                        return workbook;
                    }
                    ReleaseAndClearComObject(ref workbook);
                }
                ReleaseAndClearComObject(ref protectedViewWindows);
            }
            return null;
        }

        public WorkbookApplication(string workbookPath, string password = null, bool visible = true, bool autoSave = true, bool createNew = true, string editPassword = null, bool readOnly = false, MacroSetting macroSetting = MacroSetting.EnableAll)
            : this(workbookPath, password, visible, autoSave, createNew, editPassword, readOnly, macroSetting, ExcelComAppReferenceCountManager.Instance, ComAppOptions.WithCache(2000))
        {
        }

        /// <summary>
        /// Wraps an existing app and workbook without opening anything or applying macro settings;
        /// Initialize uses it with no workbook.
        /// </summary>
        internal WorkbookApplication(ExcelComAppWrapper excelApp, bool autoSave = true, Excel.Workbook workbook = null)
        {
            ExcelApp = excelApp;
            _autoSave = autoSave;
            CurrentWorkbook = workbook;
        }

        internal WorkbookApplication(string workbookPath, string password, bool visible, bool autoSave, bool createNew, string editPassword, bool readOnly, MacroSetting macroSetting, IExcelComAppManager comAppManager, ComAppOptions comAppOptions)
        {
            ExcelComAppWrapper excelApp = comAppManager.StartOrAttach(comAppOptions, new ExcelStartOptions { StartMethod = ExcelStartMethod.Automation }, out _);
            ExcelApp = excelApp;
            _autoSave = autoSave;
            var workbookArguments = new WorkbookArguments
            {
                AutoSave = autoSave,
                CreateNew = createNew,
                EditPassword = editPassword,
                Password = password,
                Path = workbookPath,
                ReadOnly = readOnly,
                Visible = visible,
                MacroSetting = macroSetting
            };
            // Macro security is applied to the application before the workbook opens, so it
            // governs that open.
            ApplyMacroSettings(excelApp, workbookArguments);
            InternalOpenWorkbook(workbookArguments, false);
        }

        internal void InternalOpenWorkbook(WorkbookArguments args, bool onlyIfWorkbookExists)
        {
            CurrentWorkbookInitArgs = args;
            Excel.Workbooks workbooks = null;
            try
            {
                try
                {
                    // Read first so CloseWorkbook in the catch block knows whether to close the
                    // workbook if opening fails.
                    _closeWorkbook = args.CloseWorkbook;
                    if (ComObjectExtensions.IsNullOrEmpty(args.Path))
                    {
                        throw new ArgumentException(UiPath_Excel.EmptyExcelFilePath_ExceptionMessage);
                    }
                    // The path is normalised only when matching by full path is requested, and the
                    // normalised path is written back into args.
                    if (args.UseFullPathToMatchWorkbook)
                    {
                        args.Path = GetFullPath(args.Path);
                    }

                    workbooks = ExcelApp.ComObj.Workbooks;
                    Excel.Workbook existingWorkbook = FindExistingWorkbook(args.Path, workbooks);
                    bool isNewWorkbook = false;
                    if (existingWorkbook != null)
                    {
                        // Passwords are not used when a workbook is already open, so the user is
                        // warned, and this instance will not close a workbook it did not open.
                        WarnUserIfPasswordIsIgnored(args);
                        _closeWorkbook = false;
                        CurrentWorkbook = existingWorkbook;
                    }
                    else
                    {
                        // Attach-only calls fail here instead of creating or opening a file.
                        if (onlyIfWorkbookExists)
                        {
                            throw new ExcelException(UiPath_Excel.WorkbookNotOpen);
                        }
                        // A missing local file is created and closed first, then opened like any
                        // existing file.
                        isNewWorkbook = CreateNewWorkbookIfNeeded(args, workbooks);
                        InitializeCurrentWorkbook(args, workbooks);
                        ExcelApplicationExtensionMethods.ExecuteInReadyState(ExcelApp.ComObj, () =>
                        {
                            // Visibility defaults to true and is set once Excel is ready, waiting
                            // up to 60000.
                            ExcelApp.ComObj.Visible = args.Visible.GetValueOrDefault(true);
                        }, 60000L, false);
                    }

                    // A new workbook already had its label applied before its first save, so the
                    // label step runs only for existing workbooks.
                    if (!isNewWorkbook)
                    {
                        UpdateSensitivityLabel(this, args.SensitivityOperation, args.SensitivityLabel, true);
                    }
                }
                finally
                {
                    ReleaseAndClearComObject(ref workbooks);
                }
            }
            catch (Exception e)
            {
                // Any failure releases the sheet, workbook and app wrapper, leaving this instance
                // without an app, before the COM error is rewritten with the path.
                CloseWorkbook();
                throw e is COMException comException
                    ? new ExcelException(ExcelContextHelper.GetMessage(comException, ExcelContext.WorkbookApplicationInitialize, new object[] { args.Path }), e)
                    : e;
            }
        }

        internal static void UpdateSensitivityLabel(Workbook wb, ExcelLabelOperation operation, IExcelLabelObject label, bool autoSave)
        {
            // Nothing is done for None or for a workbook that is not a WorkbookApplication.
            if (operation == ExcelLabelOperation.None)
            {
                return;
            }
            WorkbookApplication targetWb = wb as WorkbookApplication;
            if (targetWb == null)
            {
                return;
            }

            ExcelApplicationExtensionMethods.ExecuteInReadyState(targetWb.ExcelApp.ComObj, () =>
            {
                // The label operation runs once Excel is ready; the public operation value is cast
                // to the utility's enum, so the two enums must keep matching values.
                SensitivityLabelUtils.ProcessSensitivityLabelOperation(new SensitivityLabelOperationData
                {
                    Target = targetWb?.CurrentWorkbook,
                    Operation = (SensitivityLabelOperation)operation,
                    LabelId = label?.LabelId,
                    Justification = label?.Justification,
                    ExceptionWrapper = ex => new ExcelException(string.Format(UiPath_Excel.Exception_SensitivityLabelOperationFailed, operation, label?.LabelId ?? string.Empty), ex)
                });
            }, 60000L, true);

            // The save after labelling still goes through AutoSaveWorkbook, so it also depends on
            // the instance's own autosave setting.
            if (!autoSave)
            {
                return;
            }
            ExcelApplicationExtensionMethods.ExecuteInReadyState(targetWb.ExcelApp.ComObj, () =>
            {
                targetWb?.AutoSaveWorkbook();
            }, 60000L, false);
        }

        internal static IExcelLabelObject GetSensitivityLabel(Workbook wb)
        {
            // Starts with an empty label ID, which is what callers get when no label is found or
            // the workbook is not a WorkbookApplication.
            ExcelLabelObject labelObject = new ExcelLabelObject { LabelId = string.Empty };
            WorkbookApplication targetWb = wb as WorkbookApplication;
            if (targetWb == null)
            {
                return labelObject;
            }

            ExcelApplicationExtensionMethods.ExecuteInReadyState(targetWb.ExcelApp.ComObj, () =>
            {
                var operationData = new SensitivityLabelOperationData
                {
                    Target = targetWb.CurrentWorkbook,
                    Operation = SensitivityLabelOperation.Get,
                    ExceptionWrapper = ex => new ExcelException(string.Format(UiPath_Excel.Exception_SensitivityLabelOperationFailed, SensitivityLabelOperation.Get, string.Empty), ex)
                };
                SensitivityLabelUtils.ProcessSensitivityLabelOperation(operationData);
                if (!string.IsNullOrEmpty(operationData.LabelId))
                {
                    labelObject.LabelId = operationData.LabelId;
                }
            }, 60000L, true);
            return labelObject;
        }

        private static string GetFullPath(string inputPath)
        {
            if (PathExtensions.IsLocalExcelFile(inputPath))
            {
                // A local name with no extension and no such file gets ".xlsx", so "report"
                // becomes the full path of "report.xlsx".
                if (!Path.HasExtension(inputPath) && !File.Exists(inputPath))
                {
                    inputPath += ".xlsx";
                }
                return Path.GetFullPath(inputPath);
            }
            // Paths that are not local Excel files go through PathExtensions' URL sanitizer
            // instead of Path.GetFullPath.
            return PathExtensions.SanitizeExcelSharePointUrl(inputPath);
        }

        public static WorkbookApplication AttachOrCreateNew(WorkbookArguments workbookArguments)
        {
            var (comAppManager, comAppOptions) = GetExcelComAppManager(workbookArguments);
            // Attaches to a running instance or starts Excel as a COM server, then opens the
            // workbook.
            return Initialize(comAppManager.StartOrAttach(comAppOptions, ExcelStartOptions.StartAsComServer, out _), workbookArguments);
        }

        public static WorkbookApplication Attach(WorkbookArguments workbookArguments)
        {
            var (comAppManager, comAppOptions) = GetExcelComAppManager(workbookArguments);
            // Only attaches to an existing instance and never starts Excel.
            return Initialize(comAppManager.Attach(comAppOptions), workbookArguments);
        }

        public static WorkbookApplication CreateNew(WorkbookArguments workbookArguments)
        {
            var (comAppManager, comAppOptions) = GetExcelComAppManager(workbookArguments);
            // Always starts a new Excel application.
            return Initialize(comAppManager.StartNewApplication(comAppOptions, ExcelStartOptions.StartAsComServer), workbookArguments);
        }

        internal static WorkbookApplication AttachOrCreateNew(WorkbookArguments workbookArguments, Action<ExcelComAppWrapper> setupAction)
        {
            var (comAppManager, comAppOptions) = GetExcelComAppManager(workbookArguments);
            ExcelComAppWrapper excelApp = comAppManager.StartOrAttach(comAppOptions, GetExcelStartOptions(workbookArguments), out _);
            // The setup action runs on the application before the workbook is opened, and here the
            // start method comes from the arguments.
            setupAction(excelApp);
            return Initialize(excelApp, workbookArguments);
        }

        private static (IExcelComAppManager, ComAppOptions) GetExcelComAppManager(WorkbookArguments workbookArguments)
        {
            // With the instance cache, the reference-counting manager keeps instances for
            // InstanceCachePeriod; otherwise the multi-app manager is used with no options.
            if (workbookArguments.UseInstanceCache)
            {
                return (ExcelComAppReferenceCountManager.Instance, ComAppOptions.WithCache(workbookArguments.InstanceCachePeriod));
            }
            return (ExcelMultiComAppManager.Instance, ComAppOptions.None);
        }

        private static ExcelStartOptions GetExcelStartOptions(WorkbookArguments workbookArguments)
        {
            // The default start method starts Excel as a COM server; any other value starts it as
            // a process.
            if (workbookArguments.ExcelStartMethod == default)
            {
                return ExcelStartOptions.StartAsComServer;
            }
            return ExcelStartOptions.StartAsProcess;
        }

        private static WorkbookApplication Initialize(ExcelComAppWrapper excelApp, WorkbookArguments args, bool onlyIfWorkbookExists = false)
        {
            // The workbook is null at first; InternalOpenWorkbook sets it after macro settings are
            // applied.
            WorkbookApplication workbookApplication = new WorkbookApplication(excelApp, args.AutoSave, null);
            ApplyMacroSettings(excelApp, args);
            workbookApplication.InternalOpenWorkbook(args, onlyIfWorkbookExists);
            return workbookApplication;
        }

        public void CloseSheet()
        {
            try
            {
                // Only the sheet reference is released; the sheet stays in the workbook, and
                // errors are ignored.
                ReleaseAndClearComObject(ref _currentWorksheet);
            }
            catch (Exception)
            {
            }
        }

        public void CloseWorkbook()
        {
            try
            {
                // Sheet, then workbook, then app: the first exception skips the remaining steps
                // without a report, and the init args are cleared either way.
                CloseSheet();
                CloseCurrentWorkbook();
                CloseExcelApp();
            }
            catch (Exception)
            {
            }
            CurrentWorkbookInitArgs = null;
        }

        public void ForceClose()
        {
            // Makes CloseCurrentWorkbook call Close(false) even on a workbook that was already
            // open before, so its unsaved changes are discarded.
            _closeWorkbook = true;
            CloseWorkbook();
        }

        public void SetSheet(string sheetName, bool createNew = false)
        {
            Excel.Sheets sheets = null;
            string workbookPath = CurrentWorkbookInitArgs?.Path;
            try
            {
                sheets = CurrentWorkbook.Sheets;
                for (int i = 1; i <= sheets.Count; i++)
                {
                    var sheet = sheets[i];
                    Excel.Worksheet worksheet = sheet as Excel.Worksheet;
                    // Sheet names are compared case-insensitively, chart sheets are skipped, and a
                    // null name matches nothing.
                    if (worksheet != null && worksheet.Name.ToLowerInvariant().Equals(sheetName?.ToLowerInvariant()))
                    {
                        // The matching worksheet is kept as CurrentWorksheet; every sheet that
                        // does not match is released.
                        CurrentWorksheet = worksheet;
                        CurrentWorksheet.Activate();
                        return;
                    }
                    Marshal.ReleaseComObject(sheet);
                }

                // Without createNew, a missing sheet is an error that names the sheet and the
                // workbook path.
                if (!createNew)
                {
                    throw new ExcelException(string.Format(UiPath_Excel.WorkbookApplication_SetCurrentSheet_SheetDoesNotExist, sheetName, workbookPath));
                }

                // The new sheet is added where Sheets.Add puts it by default, then named and
                // activated.
                CurrentWorksheet = sheets.Add();
                CurrentWorksheet.Name = sheetName;
                CurrentWorksheet.Activate();
            }
            catch (COMException ex)
            {
                throw new ExcelException(string.Format(UiPath_Excel.WorkbookApplication_SetCurrentSheet_Error, sheetName, workbookPath, ex.Message), ex);
            }
            finally
            {
                if (sheets != null)
                {
                    Marshal.ReleaseComObject(sheets);
                }
            }
        }

        private static void ApplyMacroSettings(ExcelComAppWrapper excelApp, WorkbookArguments args)
        {
            // The default MacroSetting leaves AutomationSecurity as it is; any other value changes
            // it for the whole application.
            if (args.MacroSetting != default)
            {
                excelApp.ComObj.AutomationSecurity = ExtensionMethods.ConvertToMsoAutomationSecurity(args.MacroSetting);
            }
        }

        private bool CreateNewWorkbookIfNeeded(WorkbookArguments args, Excel.Workbooks workbooks)
        {
            string path = args.Path;
            bool createNew = args.CreateNew;
            // Remote paths and existing files are left for Workbooks.Open; false means nothing was
            // created.
            if (!PathExtensions.IsLocalExcelFile(path))
            {
                return false;
            }
            if (File.Exists(path))
            {
                return false;
            }
            if (!createNew)
            {
                // When creation is not allowed, a missing file makes the validation throw.
                ExcelValidation.ThrowIfWorkbookDoesNotExist(path);
            }

            CurrentWorkbook = workbooks.Add();
            // The file format follows the extension, so the saved file matches its name.
            Excel.XlFileFormat fileFormat = ExcelSaveAsTypeExtensions.GetXlFileFormatFromExtension(Path.GetExtension(path));
            UpdateSensitivityLabel(this, args.SensitivityOperation, args.SensitivityLabel, false);
            ((Excel._Workbook)CurrentWorkbook).SaveAs(path, fileFormat);
            ((Excel._Workbook)CurrentWorkbook).Close();
            return true;
        }

        private void InitializeCurrentWorkbook(WorkbookArguments workbookArguments, Excel.Workbooks workbooks)
        {
            object editPassword = GetEditPasswordParameter(workbookArguments.EditPassword);
            // Passed by position: path, UpdateLinks omitted, ReadOnly, Format omitted, open
            // password, and edit password.
            CurrentWorkbook = workbooks.Open(workbookArguments.Path, Type.Missing, workbookArguments.ReadOnly, Type.Missing, GetPasswordParameter(workbookArguments.Password), editPassword);
            if (CurrentWorkbook == null)
            {
                throw new InvalidOperationException(UiPath_Excel.CannotOpenWorkbookException);
            }
        }

        private void CloseCurrentWorkbook()
        {
            if (CurrentWorkbook != null)
            {
                try
                {
                    // Close(false) discards unsaved changes and runs only when _closeWorkbook is
                    // set; the reference is released either way.
                    if (_closeWorkbook)
                    {
                        ((Excel._Workbook)CurrentWorkbook).Close(false);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    ReleaseAndClearComObject(ref _currentWorkbook);
                }
            }
        }

        protected void CloseExcelApp()
        {
            ReleaseAndClearComObject(ref _worksheetFunction);
            // Disposing the wrapper hands the application back to the manager that supplied it.
            ExcelApp?.Dispose();
        }

        protected virtual object GetPasswordParameter(string password)
        {
            // Returns the password unchanged; derived classes can override this to supply a
            // different parameter.
            return password;
        }

        private static object GetEditPasswordParameter(string editPassword)
        {
            if (!string.IsNullOrEmpty(editPassword))
            {
                // Truncated to MaxEditPasswordLength; a null password becomes Type.Missing so Open
                // treats it as omitted.
                editPassword = editPassword.Substring(0, Math.Min(editPassword.Length, MaxEditPasswordLength));
            }
            return editPassword ?? Type.Missing;
        }

        private static void WarnUserIfPasswordIsIgnored(WorkbookArguments args)
        {
            // With neither password given, nothing needs reporting; otherwise a warning is logged
            // when a logging service is set.
            if (string.IsNullOrEmpty(args.Password) && string.IsNullOrEmpty(args.EditPassword))
            {
                return;
            }
            string message = string.Format(UiPath_Excel.WorkbookAlreadyOpenedIgnorePassword, args.Path);
            args.LoggingService?.Log(message, TraceEventType.Warning);
        }

        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // Both the disposing and the finalizer paths run the same close sequence once.
            if (!disposedValue)
            {
                CloseWorkbook();
                disposedValue = true;
            }
        }

        ~WorkbookApplication()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because CloseWorkbook has already run.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
