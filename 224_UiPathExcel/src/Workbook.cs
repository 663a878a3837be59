/*
 * The base workbook contract, which is disposable and covers sheets, cell and range reads and
 * writes, tables, pivot tables, macros and VBA, formatting, sorting, filtering and saving.
 * IExtendedWorkbook builds on it, so every member here is also required of extended workbooks.
 */
using System.Collections.Generic;
using System.Data;
using UiPath.Excel.Helpers.ComApp;

namespace UiPath.Excel
{
    public interface Workbook : System.IDisposable
    {
        string FilePath { get; }
        void CloseWorkbook();
        IEnumerable<string> GetSheets();
        IEnumerable<string> GetVisibleSheets();
        void SetSheet(string sheetName, bool createNew = false);
        void WriteRange(string range, DataTable data, bool includeHeaders);
        void AppendRange(DataTable data);
        void WriteCell(string cellAddress, string data);
        /// <summary>
        /// Both ReadRange overloads return a two-dimensional object array and an isWholeRange flag.
        /// The second adds preserveFormat, a switch that ReadCell, ReadEntireRow, ReadEntireColumn
        /// and ReadFilteredRange also offer.
        /// </summary>
        object[,] ReadRange(string range, out bool isWholeRange);
        object[,] ReadRange(string address, bool preserveFormat, out bool isWholeRange);
        T ReadCell<T>(string range);
        T ReadCell<T>(string range, bool preserveFormat);
        string ReadCellFormula(string range);
        string GetTableRange(string tableName);
        string GetPivotTableRange(string tableName);
        object[] ReadEntireRow(string startCell);
        object[] ReadEntireRow(string startCell, bool preserveFormat);
        object[] ReadEntireColumn(string startCell);
        object[] ReadEntireColumn(string startCell, bool preserveFormat);
        /// <summary>
        /// The overload with hasHeaders returns a string, while the two-argument one returns
        /// nothing.
        /// </summary>
        string CreateTable(string range, string tableName, bool hasHeaders);
        void CreateTable(string range, string tableName);
        void CreatePivotTable(string sourceTableName, string destination, string pivotTableName);
        void RefreshPivotTable(string pivotTableName, bool refreshAllPivotTables);
        void FilterPivotTable(string pivotTableName, string columnName, IEnumerable<string> values, bool clearFilter);
        string GetSelectedRange();
        System.Drawing.Rectangle GetSelectedRangeBorder();
        string GetWorkbookSheet(int index);
        void AutoFillRange(string srcRange, string destRange);
        /// <summary>
        /// AddRemoveRows and AddRemoveColumns each serve both directions at an integer position,
        /// and the add flag picks the direction.
        /// </summary>
        void AddRemoveRows(int position, int noRows, bool add);
        void AddRemoveColumns(int position, int noColumns, bool add);
        void RemoveDuplicatesRange(string range);
        void CopyPasteRange(string sourceRange, string destinationSheet, string destinationCell, ExcelCopyOptions copyItems);
        /// <summary>
        /// RunMacro takes a sequence of parameters, and InvokeVBA takes a code file path and an
        /// entry method name; both return object.
        /// </summary>
        object RunMacro(string macroName, IEnumerable<object> macroParameters);
        void SaveWorkbook();
        object InvokeVBA(string codeFilePath, string entryMethodName, IEnumerable<object> entryMethodParams);
        void CloseSheet();
        void SortTable(string tableName, string columnName, OrderType orderType);
        void SetRangeColor(string range, System.Drawing.Color inputColor);
        void SelectRange(string range);
        object[,] ReadFilteredRange(string range, bool preserveFormat, out bool isWholeRange);
        string LookupRange(string searchRange, string value);
        void InsertColumn(string tableName, string columnName, int? position);
        void DeleteColumn(string tableName, string columnName);
        System.Drawing.Color GetCellColor(string cell);
        void FilterTable(string tableName, string columnName, string[] filterOptions);
        /// <summary>
        /// DeleteRange takes both a shiftCells flag and a ShiftOption.
        /// </summary>
        void DeleteRange(string range, bool shiftCells, ShiftOption shiftOption);
        void CopySheet(string destinationFile, string destinationSheet);
    }
}
