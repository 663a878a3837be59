/*
 * Loads an Excel workbook file through ClosedXML and lets callers select one worksheet, read
 * cells, rows, columns and ranges from it, and write values, data tables and tables into it. The
 * constructor resolves the path and either loads the file or starts an empty in-memory workbook.
 * Encrypted files are decrypted into memory with the stored password. Every method that writes
 * ends by calling Save, which rewrites the whole file and re-encrypts it when a password is held.
 * Worksheet-based methods read CurrentWorksheet, so SetSheet has to run first; many other
 * operations throw NotSupportedException. Dispose and the finalizer both release the workbook
 * through CloseWorkbook.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using UiPath.Excel.Encryption;
using UiPath.Excel.OpenXml;
using UiPath.Excel.Portable.Helpers;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public class WorkbookFile : Workbook, IDisposable
    {
        #region Fields
        /// <summary>
        /// Set once Dispose(bool) has run, so later Dispose calls or the finalizer do not close the
        /// workbook a second time.
        /// </summary>
        private bool _disposed = false;
        #endregion

        #region Properties
        public XLWorkbook CurrentWorkbook { get; protected set; }
        /// <summary>
        /// Stays null until SetSheet picks or adds a sheet; the read, write and table methods use
        /// it without a null check.
        /// </summary>
        public IXLWorksheet CurrentWorksheet { get; protected set; }
        public string FilePath { get => WorkbookPath; }
        private string WorkbookPath { get; }
        /// <summary>
        /// Both loading and Save check this with IsNullOrWhiteSpace, so a password made only of
        /// whitespace counts as no password in both places.
        /// </summary>
        private string Password { get; }
        #endregion

        #region Constructors
        public WorkbookFile(string workbookPath, string password = null, bool createNew = true)
        {
            // Stores an absolute path, so a relative path is fixed against the current directory
            // at construction and later saves go to that same file.
            workbookPath = Path.GetFullPath(workbookPath);
            WorkbookPath = workbookPath;
            Password = password;

            // A missing file with createNew set gives an empty in-memory workbook, and nothing is
            // written to disk until one of the write methods calls Save.
            if (!File.Exists(workbookPath))
            {
                if (!createNew)
                    throw new ArgumentException(UiPath_Excel.WorkbookDoesNotExist);

                if (createNew)
                    CurrentWorkbook = new XLWorkbook();
            }
            else
            {
                InitializeExistingWorbookFile();
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~WorkbookFile()
        {
            Dispose(false);
        }
        #endregion

        #region Private Methods
        private void InitializeExistingWorbookFile()
        {
            try
            {
                // Any mismatch between the file's encryption and the password throws: an encrypted
                // file needs a password, and a plain file must not receive one.
                bool passwordProvided = !string.IsNullOrWhiteSpace(Password);

                if (OfficeCryptography.IsEncrypted(WorkbookPath))
                {
                    if (!passwordProvided)
                        throw new ArgumentNullException(UiPath_Excel.FileNeedsPassword);

                    // The decrypted bytes stay in memory, so the plain form of the file is never
                    // written to disk.
                    var tempStream = new MemoryStream();
                    OfficeCryptography.DecryptFile(WorkbookPath, Password, tempStream, false);
                    CurrentWorkbook = new XLWorkbook(tempStream);
                }
                else
                {
                    if (passwordProvided)
                        throw new ArgumentException(UiPath_Excel.FileDoesNotNeedPassword);

                    CurrentWorkbook = new XLWorkbook(WorkbookPath);
                }
            }
            catch
            {
                // Releases any partly loaded workbook before the exception reaches the
                // constructor's caller.
                CloseWorkbook();
                throw;
            }
        }

        private void Save()
        {
            // The password check matches the one used when loading, so a file opened with a
            // password is saved encrypted again and a plain file stays plain.
            if (string.IsNullOrWhiteSpace(Password))
            {
                CurrentWorkbook.SaveAs(WorkbookPath);
            }
            else
            {
                using (MemoryStream tempStrm = new MemoryStream())
                {
                    // The workbook is first serialised in plain form to memory, then rewound to
                    // position 0 so EncryptFile reads it from the beginning.
                    CurrentWorkbook.SaveAs(tempStrm);
                    tempStrm.Seek(0, SeekOrigin.Begin);

                    // FileMode.Create truncates any existing file, so the encrypted output fully
                    // replaces the earlier content.
                    using (FileStream strm = File.Open(WorkbookPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        OfficeCryptography.EncryptFile(tempStrm, Password, strm);
                    }
                }
            }
        }

        /// <summary>
        /// Closes the opened workbook.
        /// </summary>
        public void CloseWorkbook()
        {
            try
            {
                (CurrentWorksheet as IDisposable)?.Dispose();
                CurrentWorkbook?.Dispose();
            }
            catch
            {
                // already closed
            }
        }

        public void Dispose()
        {
            // SuppressFinalize stops the finalizer from running once the workbook has been
            // released here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read, so explicit disposal and finalization both close the
        /// workbook the same way.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            CloseWorkbook();
            _disposed = true;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the names of the sheets in the current workbook.
        /// </summary>
        /// <returns>The sheets in the workbook.</returns>
        public IEnumerable<string> GetSheets()
        {
            if (CurrentWorkbook == null)
            {
                throw new InvalidOperationException(UiPath_Excel.WorkbookNotSetOrClosed);
            }
            // The Select is deferred, so the names are read when the result is enumerated, and the
            // workbook must still be open at that point.
            return CurrentWorkbook.Worksheets.Select(s => s.Name);
        }

        /// <summary>
        /// Not available for file workbooks; callers get NotSupportedException.
        /// </summary>
        public IEnumerable<string> GetVisibleSheets()
        {
            throw new NotSupportedException();
        }

        public void SetSheet(string sheetName, bool createNew)
        {
            IXLWorksheet workSheetByName = null;
            // If the name exists, that sheet becomes current. If it is missing, a new sheet is
            // added, except when no sheet has been selected yet and createNew is false, which
            // throws.
            if (CurrentWorkbook.TryGetWorksheet(sheetName, out workSheetByName))
            {
                CurrentWorksheet = CurrentWorkbook.Worksheet(sheetName);
                return;
            }

            if (CurrentWorksheet == null && !createNew)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            CurrentWorksheet = CurrentWorkbook.AddWorksheet(sheetName);
        }

        /// <summary>
        /// Appends the specified data to the end of the current sheet.
        /// </summary>
        /// <param name="data">The data.</param>
        public void AppendRange(DataTable data)
        {
            var lastFilledCellAddress = "A1";
            // For an empty sheet RangeUsed is null and writing begins at A1. Otherwise it begins
            // under the used range in that range's first column: a used range of B2:D5 gives B6.
            if (CurrentWorksheet.RangeUsed() != null)
            {
                lastFilledCellAddress = CurrentWorksheet.RangeUsed().LastRow().RowBelow().FirstCell().Address.ToString();
            }
            // Headers are not written, so only the DataTable rows are appended; WriteRange then
            // saves the file.
            WriteRange(lastFilledCellAddress, data, false);
        }

        /// <summary>
        /// Gets the pivot table range.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public string GetPivotTableRange(string tableName)
        {
            var pivotTable = CurrentWorksheet.PivotTable(tableName);
            if (pivotTable != null)
            {
                // The workbook library no longer exposes the pivot cache's source range; the pivot
                // table is given by the cell where it starts.
                return pivotTable.TargetCell.Address.ToString();
            }
            throw new ArgumentException(UiPath_Excel.PivotTableDoesNotExist);
        }

        public string GetTableRange(string tableName)
        {
            // The table is looked up on the current sheet only; the returned address spans the
            // whole table, for example "A1:C10".
            var table = CurrentWorksheet.Table(tableName);
            if (table != null)
            {
                return table.RangeAddress.ToString();
            }

            throw new ArgumentException(UiPath_Excel.TableDoesNotExist);
        }

        /// <summary>
        /// Reads the cell.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="range"></param>
        /// <returns></returns>
        public T ReadCell<T>(string range, bool preserveFormat)
        {
            // FirstOrDefault takes the top-left cell when the address covers several cells.
            var cell = CurrentWorksheet.Cells(range).FirstOrDefault();

            if (cell != null)
            {
                var value = ValueReader.GetValue(cell, preserveFormat);

                // A null value or one whose text is empty returns default(T), for example 0 when T
                // is int.
                if (!string.IsNullOrEmpty(value?.ToString()))
                {
                    // This is an unboxing cast from object, so T has to match the exact runtime
                    // type that ValueReader returns, or an InvalidCastException is thrown.
                    return (T)value;
                }
            }

            return default(T);
        }

        public T ReadCell<T>(string range)
        {
            return ReadCell<T>(range, false);
        }

        /// <summary>
        /// Reads the cell formula.
        /// </summary>
        /// <param name="range">The range.</param>
        /// <returns></returns>
        public string ReadCellFormula(string range)
        {
            var cell = CurrentWorksheet.Cell(range);
            // Cells without a formula, including cells holding a plain value, give string.Empty
            // rather than null.
            if (cell != null && cell.HasFormula)
            {
                return cell.FormulaA1;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the entire column.
        /// </summary>
        /// <param name="startCell">The start cell.</param>
        public object[] ReadEntireColumn(string startCell, bool preserveFormat)
        {
            // The column runs from the start cell down to the row of the sheet's last used cell.
            // With start "B3" and last used cell E10 the range is B3:B10, giving 8 values.
            var firstCell = CurrentWorksheet.Range(startCell).FirstCell();
            // On a sheet with no used cell the range collapses to the start cell alone.
            var lastCell = CurrentWorksheet.LastCellUsed() ?? firstCell;

            return CurrentWorksheet.Range(firstCell.Address.RowNumber, firstCell.Address.ColumnNumber,
                lastCell.Address.RowNumber, firstCell.Address.ColumnNumber).Cells().AsEnumerable()
                    .Select(c => { return preserveFormat ? ValueReader.ReadDisplayText(c) : c.ToObject(); }).ToArray();
        }

        public object[] ReadEntireColumn(string startCell)
        {
            return ReadEntireColumn(startCell, false);
        }

        /// <summary>
        /// Reads the entire row in the specified sheet
        /// </summary>
        /// <param name="startCell"></param>
        /// <returns></returns>
        public object[] ReadEntireRow(string startCell, bool preserveFormat)
        {
            // The row runs from the start cell to the column of the sheet's last used cell. With
            // start "B3" and last used cell E10 the range is B3:E3, giving 4 values.
            var firstCell = CurrentWorksheet.Range(startCell).FirstCell();
            var lastCell = CurrentWorksheet.LastCellUsed() ?? firstCell;

            var cells = CurrentWorksheet.Range(firstCell.Address.RowNumber, firstCell.Address.ColumnNumber,
                firstCell.Address.RowNumber, lastCell.Address.ColumnNumber).Cells();

            if (cells == null) return null;
            return cells.AsEnumerable().Select(c => { return preserveFormat ? ValueReader.ReadDisplayText(c) : c.ToObject(); }).ToArray();
        }

        public object[] ReadEntireRow(string startCell)
        {
            return ReadEntireRow(startCell, false);
        }

        /// <summary>
        /// Reads the range.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public object[,] ReadRange(string address, bool preserveFormat, out bool isWholeRange)
        {
            isWholeRange = false;

            IXLRange range = null;

            // A null or empty address reads the whole used range and throws through
            // ThrowIfSheetIsEmpty when the sheet has no data.
            if (string.IsNullOrEmpty(address))
            {
                isWholeRange = true;
                // Read the whole used range
                range = CurrentWorksheet.RangeUsed();
                ExcelValidation.ThrowIfSheetIsEmpty(range, CurrentWorksheet.Name);
            }
            else
            {
                range = CurrentWorksheet.Range(address);

                // User may intend to select a range from this cell to the rest
                if (range.Cells().Count() == 1 && address != null && address.Split(':')?.Length == 1)
                {
                    var usedRange = CurrentWorksheet.RangeUsed();
                    ExcelValidation.ThrowIfSheetIsEmpty(usedRange, CurrentWorksheet.Name);
                    var lastCellUsed = usedRange.LastCell().Address.ToString();

                    range = CurrentWorksheet.Range(address, lastCellUsed);
                    // Tells the caller that the range read was widened to the used area rather
                    // than taken exactly as given.
                    isWholeRange = true;
                }
            }
            return ReadRange(range, preserveFormat);
        }

        public object[,] ReadRange(string range, out bool isWholeRange)
        {
            return ReadRange(range, false, out isWholeRange);
        }

        /// <summary>
        /// Writes a string cell in the specified sheet
        /// </summary>
        /// <param name="cellAddress"></param>
        /// <param name="data"></param>
        public void WriteCell(string cellAddress, string data)
        {
            // A null row result is treated as 1, so only an address whose row is explicitly below
            // 1 is rejected.
            var row = OpenXmlAddressValidator.GetFirstRow(cellAddress);

            if (string.IsNullOrEmpty(cellAddress) || (row ?? 1) < 1 || CurrentWorksheet.Range(cellAddress) == null)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.CellDoesNotExist, cellAddress));
            }

            var range = CurrentWorksheet.Range(cellAddress);

            if (string.IsNullOrWhiteSpace(data))
            {
                range.SetValue(data);
            }
            else if (data[0] == '=')
            {
                range.FormulaA1 = data;
            }
            else
            {
                range.SetValue(data);
            }

            // Each call rewrites the whole file, so writing many cells one at a time saves the
            // file once per cell.
            Save();
        }

        /// <summary>
        /// Writes a DataTable to the specified range
        /// </summary>
        /// <param name="range">The data will start being inserted from the first cell in the range.</param>
        /// <param name="data"></param>
        /// <param name="includeHeaders"></param>
        public void WriteRange(string range, DataTable data, bool includeHeaders)
        {
            // A DataTable with no columns and no rows writes nothing, but the file is still saved.
            if (data.Rows.Count == 0 && data.Columns.Count == 0)
            {
                Save();
                return;
            }

            var firstCell = CurrentWorksheet.Range(range).FirstCell();
            // Headers fill the cells to the right of the first cell, and the data then starts one
            // row lower. With "C5" and three columns, the headers go to C5:E5 and the rows start
            // at C6.
            if (includeHeaders)
            {
                for (int i = 0; i < data.Columns.Count; i++)
                {
                    firstCell.CellRight(i).Value = data.Columns[i].ColumnName;
                }
                firstCell = firstCell.CellBelow();
            }

            // The rows are inserted starting at the (possibly shifted) first cell, and the file is
            // saved once afterwards.
            firstCell.InsertData(data.AsEnumerable());
            Save();
        }

        /// <summary>
        /// This overload is unsupported; the two-argument overload below creates the table.
        /// </summary>
        public string CreateTable(string range, string tableName, bool hasHeaders)
        {
            throw new NotSupportedException();
        }

        public void CreateTable(string range, string tableName)
        {
            var dataRange = CurrentWorksheet.Range(range);
            if (CurrentWorksheet.Range(range) == null)
            {
                throw new ArgumentException(string.Format(UiPath_Excel.RangeDoesNotExist, range));
            }

            // Checks the requested range against every table already on the sheet before creating
            // one, so that tables never overlap.
            var tables = CurrentWorksheet.Tables;
            if (tables != null)
            {
                foreach (var table in tables)
                {
                    if (table.Intersects(dataRange))
                    {
                        throw new ArgumentException(UiPath_Excel.OverlapTableException);
                    }
                }
            }
            try
            {
                IXLTable dataTable = null;
                try
                {
                    dataTable = dataRange.CreateTable(tableName);
                    // The new table shows its filter buttons, and the file is saved before the
                    // finally blocks release the table and range objects.
                    dataTable.ShowAutoFilter = true;
                    Save();
                }
                finally
                {
                    (dataTable as IDisposable)?.Dispose();
                }
            }
            finally
            {
                (dataRange as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Creates a pivot table
        /// </summary>
        /// <param name="sourceTableName">The source table name.</param>
        /// <param name="destination"></param>
        /// <param name="pivotTableName">Name of the pivot table.</param>
        public void CreatePivotTable(string sourceTableName, string destination, string pivotTableName)
        {
            // Pivot tables cannot be created on file workbooks.
            throw new NotSupportedException();
        }

        public string GetSelectedRange()
        {
            throw new NotSupportedException();
        }

        public string GetWorkbookSheet(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Refreshes the pivot table
        /// </summary>
        /// <param name="pivotTableName">Name of the pivot table.</param>
        public void RefreshPivotTable(string pivotTableName, bool refreshAllPivotTables = false)
        {
            // Refreshing pivot tables is not available for file workbooks.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Filters the pivot table
        /// </summary>
        /// <param name="pivotTableName">Name of the pivot table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="values">The values.</param>
        /// <param name="clearFilter">If true, the filter is cleared before setting the new values.</param>
        public void FilterPivotTable(string pivotTableName, string columnName, IEnumerable<string> values, bool clearFilter)
        {
            // Filtering pivot tables is not available for file workbooks.
            throw new NotSupportedException();
        }

        public void AutoFillRange(string srcRange, string destRange)
        {
            throw new NotSupportedException();
        }

        public void AddRemoveRows(int position, int noRows, bool add)
        {
            throw new NotSupportedException();
        }

        public void AddRemoveColumns(int position, int noColumns, bool add)
        {
            throw new NotSupportedException();
        }

        public void RemoveDuplicatesRange(string range)
        {
            throw new NotSupportedException();
        }

        public void CopyPasteRange(string sourceRange, string destinationSheet, string destinationCell, ExcelCopyOptions copyItems)
        {
            throw new NotSupportedException();
        }

        public object RunMacro(string macroName, IEnumerable<object> macroParameters)
        {
            throw new NotSupportedException();
        }

        public void SaveWorkbook()
        {
            // Has no use here, because every write method already saves the file itself.
            throw new NotSupportedException();
        }

        public object InvokeVBA(string codeFilePath, string entryMethodName, IEnumerable<object> entryMethodParams)
        {
            throw new NotSupportedException();
        }

        public void CloseSheet()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Builds a 1-based array with lower bounds [1,1], so callers index it from range[1,1] up
        /// to [rows, columns], the same way Excel numbers rows and columns.
        /// </summary>
        private object[,] ReadRange(IXLRange cells, bool preserveFormat)
        {
            object[,] range = Array.CreateInstance(typeof(object),
                new int[] { cells.RowCount(), cells.ColumnCount() }, new int[] { 1, 1 }) as object[,];

            // A range with no rows or columns gives a 1×1 array whose single element is null.
            if (cells.RowCount() < 1 || cells.ColumnCount() < 1)
                return Array.CreateInstance(typeof(object), new int[] { 1, 1 }, new int[] { 1, 1 }) as object[,];

            for (int i = 1; i <= range.GetLength(0); i++)
            {
                for (int j = 1; j <= range.GetLength(1); j++)
                {
                    // Cell(i, j) counts from the range's own top-left cell, not from A1, so
                    // range[1,1] holds the range's first cell.
                    var cell = cells.Cell(i, j);
                    if (cell != null)
                    {
                        var readValue = ValueReader.GetValue(cell, preserveFormat);
                        range[i, j] = readValue;
                    }
                    else
                    {
                        // A missing cell is stored as an empty string instead of null.
                        range[i, j] = string.Empty;
                    }
                }
            }

            return range;
        }

        /// <summary>
        /// Sorting, coloring, selecting, filtered reads, lookups and column edits below are not
        /// available for file workbooks and all throw NotSupportedException.
        /// </summary>
        public void SortTable(string tableName, string columnName, OrderType orderType)
        {
            throw new NotSupportedException();
        }

        public void SetRangeColor(string range, Color inputColor)
        {
            throw new NotSupportedException();
        }

        public void SelectRange(string range)
        {
            throw new NotSupportedException();
        }

        public object[,] ReadFilteredRange(string range, bool preserveFormat, out bool isWholeRange)
        {
            throw new NotSupportedException();
        }
        public string LookupRange(string searchRange, string value)
        {
            throw new NotSupportedException();
        }

        public void InsertColumn(string tableName, string columnName, int? position)
        {
            throw new NotSupportedException();
        }

        public void DeleteColumn(string tableName, string columnName)
        {
            throw new NotSupportedException();
        }

        public Color GetCellColor(string cell)
        {
            throw new NotSupportedException();
        }

        public void FilterTable(string tableName, string columnName, string[] filterOptions)
        {
            throw new NotSupportedException();
        }

        public void DeleteRange(string range, bool shiftCells, ShiftOption shiftOption)
        {
            throw new NotSupportedException();
        }

        public void CopySheet(string destinationFile, string destinationSheet)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Selection geometry has meaning only for a workbook open in an application window, so it
        /// is unsupported here.
        /// </summary>
        public Rectangle GetSelectedRangeBorder()
        {
            throw new NotSupportedException();
        }
    }
}
