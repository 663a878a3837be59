using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    /// <summary>
    /// A workbook file in the old binary Excel format (.xls), read and written without Excel. It offers
    /// what <see cref="WorkbookFile"/> offers for .xlsx files (sheets, reading and writing cells and
    /// ranges); the rest needs Excel and is not supported. Every write saves the file.
    /// </summary>
    public class WorkbookFileXls : Workbook, IDisposable
    {
        private readonly DataFormatter _formatter = new DataFormatter();
        private bool _disposed;

        public WorkbookFileXls(string workbookPath, bool createNew = true)
        {
            WorkbookPath = Path.GetFullPath(workbookPath);
            if (!File.Exists(WorkbookPath))
            {
                if (!createNew)
                    throw new ArgumentException(UiPath_Excel.WorkbookDoesNotExist);

                // A new workbook lives in memory until the first write saves it.
                CurrentWorkbook = new HSSFWorkbook();
            }
            else
            {
                using (var stream = new FileStream(WorkbookPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    CurrentWorkbook = new HSSFWorkbook(stream);
                }
            }
        }

        ~WorkbookFileXls()
        {
            Dispose(false);
        }

        public string WorkbookPath { get; }

        public string FilePath => WorkbookPath;

        internal IWorkbook CurrentWorkbook { get; private set; }

        internal ISheet CurrentWorksheet { get; private set; }

        public void CloseWorkbook()
        {
            try
            {
                CurrentWorkbook?.Close();
            }
            catch
            {
                // already closed
            }
            CurrentWorksheet = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            CloseWorkbook();
            _disposed = true;
        }

        public IEnumerable<string> GetSheets()
        {
            if (CurrentWorkbook == null)
            {
                throw new InvalidOperationException(UiPath_Excel.WorkbookNotSetOrClosed);
            }
            return Enumerable.Range(0, CurrentWorkbook.NumberOfSheets).Select(i => CurrentWorkbook.GetSheetName(i)).ToList();
        }

        public IEnumerable<string> GetVisibleSheets()
        {
            return Enumerable.Range(0, CurrentWorkbook.NumberOfSheets)
                .Where(i => !CurrentWorkbook.IsSheetHidden(i) && !CurrentWorkbook.IsSheetVeryHidden(i))
                .Select(i => CurrentWorkbook.GetSheetName(i)).ToList();
        }

        /// <summary>
        /// As for .xlsx files: an existing sheet is selected; a missing one is added when createNew is
        /// set or a sheet is already selected.
        /// </summary>
        public void SetSheet(string sheetName, bool createNew = false)
        {
            var sheet = CurrentWorkbook.GetSheet(sheetName);
            if (sheet != null)
            {
                CurrentWorksheet = sheet;
                return;
            }

            if (CurrentWorksheet == null && !createNew)
            {
                throw new ArgumentException(UiPath_Excel.SheetDoesNotExist);
            }

            CurrentWorksheet = CurrentWorkbook.CreateSheet(sheetName);
        }

        /// <summary>
        /// The table starts at the first cell of the range, below its column names when includeHeaders.
        /// </summary>
        public void WriteRange(string range, DataTable data, bool includeHeaders)
        {
            var first = new CellReference(FirstCellOf(range));
            var row = first.Row;
            if (includeHeaders)
            {
                for (var c = 0; c < data.Columns.Count; c++)
                {
                    GetOrCreateCell(row, first.Col + c).SetCellValue(data.Columns[c].ColumnName);
                }
                row++;
            }

            foreach (DataRow dataRow in data.Rows)
            {
                for (var c = 0; c < data.Columns.Count; c++)
                {
                    SetValue(GetOrCreateCell(row, first.Col + c), dataRow[c]);
                }
                row++;
            }
            Save();
        }

        /// <summary>
        /// Appends below the last used row, from the first used column (A1 on an empty sheet), without
        /// headers.
        /// </summary>
        public void AppendRange(DataTable data)
        {
            var address = "A1";
            if (TryGetUsedArea(out var used))
            {
                address = new CellReference(used.LastRow + 1, used.FirstColumn).FormatAsString();
            }
            WriteRange(address, data, false);
        }

        /// <summary>
        /// Text starting with '=' is written as a formula, anything else as text.
        /// </summary>
        public void WriteCell(string cellAddress, string data)
        {
            if (string.IsNullOrEmpty(cellAddress))
            {
                throw new ArgumentException(string.Format(UiPath_Excel.CellDoesNotExist, cellAddress));
            }
            var reference = new CellReference(FirstCellOf(cellAddress));
            var cell = GetOrCreateCell(reference.Row, reference.Col);
            if (!string.IsNullOrWhiteSpace(data) && data[0] == '=')
            {
                cell.SetCellFormula(data.Substring(1));
            }
            else
            {
                cell.SetCellValue(data);
            }
            Save();
        }

        public object[,] ReadRange(string range, out bool isWholeRange) => ReadRange(range, false, out isWholeRange);

        /// <summary>
        /// As for .xlsx files: no address reads the used range (an empty sheet throws); a single cell
        /// reads from it to the end of the used range. The array is 1-based.
        /// </summary>
        public object[,] ReadRange(string address, bool preserveFormat, out bool isWholeRange)
        {
            isWholeRange = false;
            CellRangeAddress area;
            if (string.IsNullOrEmpty(address))
            {
                isWholeRange = true;
                if (!TryGetUsedArea(out area))
                {
                    throw new ArgumentException(string.Format(UiPath_Excel.SheetIsEmpty, CurrentWorksheet.SheetName));
                }
            }
            else if (address.Split(':').Length == 1)
            {
                var start = new CellReference(address);
                isWholeRange = true;
                area = TryGetUsedArea(out var used)
                    ? new CellRangeAddress(start.Row, Math.Max(start.Row, used.LastRow), start.Col, Math.Max(start.Col, (int)used.LastColumn))
                    : new CellRangeAddress(start.Row, start.Row, start.Col, start.Col);
            }
            else
            {
                area = CellRangeAddress.ValueOf(address);
            }

            var rows = area.LastRow - area.FirstRow + 1;
            var columns = area.LastColumn - area.FirstColumn + 1;
            var result = (object[,])Array.CreateInstance(typeof(object), new[] { rows, columns }, new[] { 1, 1 });
            for (var r = 0; r < rows; r++)
            {
                for (var c = 0; c < columns; c++)
                {
                    result[r + 1, c + 1] = ReadValue(GetCell(area.FirstRow + r, area.FirstColumn + c), preserveFormat);
                }
            }
            return result;
        }

        public T ReadCell<T>(string range) => ReadCell<T>(range, false);

        /// <summary>
        /// Reads the first cell of the range; an empty cell gives default(T).
        /// </summary>
        public T ReadCell<T>(string range, bool preserveFormat)
        {
            var reference = new CellReference(FirstCellOf(range));
            var value = ReadValue(GetCell(reference.Row, reference.Col), preserveFormat);
            return string.IsNullOrEmpty(value?.ToString()) ? default(T) : (T)value;
        }

        public string ReadCellFormula(string range)
        {
            var reference = new CellReference(FirstCellOf(range));
            var cell = GetCell(reference.Row, reference.Col);
            return cell != null && cell.CellType == CellType.Formula ? cell.CellFormula : string.Empty;
        }

        public object[] ReadEntireRow(string startCell) => ReadEntireRow(startCell, false);

        /// <summary>
        /// From the start cell to the last used column of the sheet.
        /// </summary>
        public object[] ReadEntireRow(string startCell, bool preserveFormat)
        {
            var start = new CellReference(FirstCellOf(startCell));
            var lastColumn = TryGetUsedArea(out var used) ? Math.Max(start.Col, (int)used.LastColumn) : start.Col;
            return Enumerable.Range(start.Col, lastColumn - start.Col + 1)
                .Select(c => ReadValue(GetCell(start.Row, c), preserveFormat)).ToArray();
        }

        public object[] ReadEntireColumn(string startCell) => ReadEntireColumn(startCell, false);

        /// <summary>
        /// From the start cell to the last used row of the sheet.
        /// </summary>
        public object[] ReadEntireColumn(string startCell, bool preserveFormat)
        {
            var start = new CellReference(FirstCellOf(startCell));
            var lastRow = TryGetUsedArea(out var used) ? Math.Max(start.Row, used.LastRow) : start.Row;
            return Enumerable.Range(start.Row, lastRow - start.Row + 1)
                .Select(r => ReadValue(GetCell(r, start.Col), preserveFormat)).ToArray();
        }

        public string GetWorkbookSheet(int index) => CurrentWorkbook.GetSheetName(index);

        public void SaveWorkbook() => Save();

        public void CloseSheet() => CurrentWorksheet = null;

        public string GetTableRange(string tableName) => throw new NotSupportedException();
        public string GetPivotTableRange(string tableName) => throw new NotSupportedException();
        public string CreateTable(string range, string tableName, bool hasHeaders) => throw new NotSupportedException();
        public void CreateTable(string range, string tableName) => throw new NotSupportedException();
        public void CreatePivotTable(string sourceTableName, string destination, string pivotTableName) => throw new NotSupportedException();
        public void RefreshPivotTable(string pivotTableName, bool refreshAllPivotTables) => throw new NotSupportedException();
        public void FilterPivotTable(string pivotTableName, string columnName, IEnumerable<string> values, bool clearFilter) => throw new NotSupportedException();
        public string GetSelectedRange() => throw new NotSupportedException();
        public Rectangle GetSelectedRangeBorder() => throw new NotSupportedException();
        public void AutoFillRange(string srcRange, string destRange) => throw new NotSupportedException();
        public void AddRemoveRows(int position, int noRows, bool add) => throw new NotSupportedException();
        public void AddRemoveColumns(int position, int noColumns, bool add) => throw new NotSupportedException();
        public void RemoveDuplicatesRange(string range) => throw new NotSupportedException();
        public void CopyPasteRange(string sourceRange, string destinationSheet, string destinationCell, ExcelCopyOptions copyItems) => throw new NotSupportedException();
        public object RunMacro(string macroName, IEnumerable<object> macroParameters) => throw new NotSupportedException();
        public object InvokeVBA(string codeFilePath, string entryMethodName, IEnumerable<object> entryMethodParams) => throw new NotSupportedException();
        public void SortTable(string tableName, string columnName, OrderType orderType) => throw new NotSupportedException();
        public void SetRangeColor(string range, Color inputColor) => throw new NotSupportedException();
        public void SelectRange(string range) => throw new NotSupportedException();
        public object[,] ReadFilteredRange(string range, bool preserveFormat, out bool isWholeRange) => throw new NotSupportedException();
        public string LookupRange(string searchRange, string value) => throw new NotSupportedException();
        public void InsertColumn(string tableName, string columnName, int? position) => throw new NotSupportedException();
        public void DeleteColumn(string tableName, string columnName) => throw new NotSupportedException();
        public Color GetCellColor(string cell) => throw new NotSupportedException();
        public void FilterTable(string tableName, string columnName, string[] filterOptions) => throw new NotSupportedException();
        public void DeleteRange(string range, bool shiftCells, ShiftOption shiftOption) => throw new NotSupportedException();
        public void CopySheet(string destinationFile, string destinationSheet) => throw new NotSupportedException();

        private static string FirstCellOf(string range) => range.Split(':')[0];

        private ICell GetCell(int row, int column) => CurrentWorksheet.GetRow(row)?.GetCell(column);

        private ICell GetOrCreateCell(int row, int column)
        {
            var sheetRow = CurrentWorksheet.GetRow(row) ?? CurrentWorksheet.CreateRow(row);
            return sheetRow.GetCell(column) ?? sheetRow.CreateCell(column);
        }

        /// <summary>
        /// The area from the first used row and column to the last; false on an empty sheet.
        /// </summary>
        private bool TryGetUsedArea(out CellRangeAddress area)
        {
            area = null;
            int firstColumn = int.MaxValue, lastColumn = -1, firstRow = -1, lastRow = -1;
            for (var r = CurrentWorksheet.FirstRowNum; r <= CurrentWorksheet.LastRowNum; r++)
            {
                var row = CurrentWorksheet.GetRow(r);
                if (row == null || row.LastCellNum <= 0)
                    continue;

                var used = row.Cells.Where(c => c.CellType != CellType.Blank).ToList();
                if (used.Count == 0)
                    continue;

                if (firstRow < 0)
                    firstRow = r;
                lastRow = r;
                firstColumn = Math.Min(firstColumn, used.Min(c => c.ColumnIndex));
                lastColumn = Math.Max(lastColumn, used.Max(c => c.ColumnIndex));
            }

            if (firstRow < 0)
                return false;

            area = new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn);
            return true;
        }

        /// <summary>
        /// Numbers come back as double, dates as DateTime, text as string and an empty cell as an empty
        /// string, as for .xlsx files; with preserveFormat the text the cell's format shows.
        /// </summary>
        private object ReadValue(ICell cell, bool preserveFormat)
        {
            if (cell == null)
                return string.Empty;

            if (preserveFormat)
                return _formatter.FormatCellValue(cell);

            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return string.Empty;
            }
        }

        private static void SetValue(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    cell.SetBlank();
                    break;
                case bool boolean:
                    cell.SetCellValue(boolean);
                    break;
                case DateTime date:
                    cell.SetCellValue(date);
                    break;
                case string text:
                    cell.SetCellValue(text);
                    break;
                default:
                    if (value is IConvertible && double.TryParse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
                            System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number))
                    {
                        cell.SetCellValue(number);
                    }
                    else
                    {
                        cell.SetCellValue(value.ToString());
                    }
                    break;
            }
        }

        private void Save()
        {
            using (var stream = new FileStream(WorkbookPath, FileMode.Create, FileAccess.Write))
            {
                CurrentWorkbook.Write(stream);
            }
        }
    }
}
