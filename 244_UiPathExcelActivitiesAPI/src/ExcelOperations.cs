/*
 * Adds extension methods on IWorkHandle that reach a sheet by name and cells or ranges by plain
 * strings, plus static CSV file helpers, to the same partial class. Each workbook method takes the
 * same path: cast the handle to WorkHandle, pass its Workbook and the sheet name to
 * WorkbookUtils.InitializeWorkBook, then give the returned workbook to the static Internal method
 * of the matching activity class. The CSV methods take a file path instead of a handle and forward
 * to the CSV activity classes. The class holds no fields of its own, so these methods need no call
 * order among themselves.
 */
using System.Collections.Generic;
using System.Data;
using UiPath.CodedWorkflows;
using UiPath.CSV;
using UiPath.CSV.Activities;
using UiPath.Excel;
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.API.Activities.Business;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Windows.Business;

namespace UiPath.Excel.Activities.API
{
    public static partial class ExcelOperations
    {
            /// <summary>
            /// The handle must be a WorkHandle, because the as cast yields null for any other
            /// IWorkHandle and reading Workbook then throws NullReferenceException; every
            /// handle-based method below has the same precondition.
            /// </summary>
            public static DataTable ReadRange(this IWorkHandle handle, string sheetName, string range, bool addHeaders, bool preserveFormat)
        {
            // Only the sheet name selects the target here; the range string is resolved afterwards
            // by ReadRangeInternal against the initialised workbook.
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            return UiPath.Excel.Activities.ReadRange.ReadRangeInternal(workbook, range, addHeaders, preserveFormat);
        }

        public static void WriteRange(this IWorkHandle handle, string sheetName, string startingCell, DataTable table, bool addHeaders)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            // No parameter check runs before writing, so any invalid startingCell is handled only
            // inside WriteRangeInternal.
            UiPath.Excel.Activities.WriteRange.WriteRangeInternal(workbook, table, startingCell, addHeaders);
        }

        public static void AppendRange(this IWorkHandle handle, string sheetName, DataTable table)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            // No starting cell is given, so where the rows land in the sheet is decided entirely
            // by AppendRangeInternal.
            UiPath.Excel.Activities.AppendRange.AppendRangeInternal(workbook, table);
        }

        public static string GetTableRange(this IWorkHandle handle, string sheetName, string tableName, bool isPivot)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            return UiPath.Excel.Activities.GetTableRange.GetTableRangeInternal(workbook, tableName, isPivot);
        }

        public static object ReadCell(this IWorkHandle handle, string sheetName, string cell, bool preserveFormat)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            // The cell string is checked after the workbook is initialised but before any read;
            // ReadCellFormula, ReadColumn and ReadRow follow the same order.
            UiPath.Excel.Activities.ReadCell.CheckParams(cell);
            return UiPath.Excel.Activities.ReadCell.ReadCellInternal(workbook, cell, preserveFormat);
        }

        public static string ReadCellFormula(this IWorkHandle handle, string sheetName, string cell)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            UiPath.Excel.Activities.ReadCellFormula.CheckParams(cell);
            return UiPath.Excel.Activities.ReadCellFormula.ReadCellFormulaInternal(workbook, cell);
        }

        public static IEnumerable<object> ReadColumn(this IWorkHandle handle, string sheetName, string startingCell, bool preserveFormat)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            UiPath.Excel.Activities.ReadColumn.CheckParams(startingCell);

            return UiPath.Excel.Activities.ReadColumn.ReadColumnInternal(workbook, startingCell, preserveFormat);
        }

        public static IEnumerable<object> ReadRow(this IWorkHandle handle, string sheetName, string startingCell, bool preserveFormat)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            UiPath.Excel.Activities.ReadRow.CheckParams(startingCell);

            return UiPath.Excel.Activities.ReadRow.ReadRowInternal(workbook, startingCell, preserveFormat);
        }

        public static void WriteCell(this IWorkHandle handle, string sheetName, string cell, string text)
        {
            var workbook = WorkbookUtils.InitializeWorkBook((handle as WorkHandle).Workbook, null, sheetName, null, false);
            // The value is passed as a string, so callers must convert numbers or dates before
            // calling.
            UiPath.Excel.Activities.WriteCell.WriteCellInternal(workbook, cell, text);
        }

        public static void AppendCsvFile(
            string filePath,
            DataTable data,
            DelimitatorOptions delimiter,
            string encodingStr)
        {
            // encodingStr is forwarded as a raw string here, unlike WriteCsvFile, which resolves
            // it before writing.
            UiPath.CSV.Activities.AppendCsvFile.AppendCsvFileInternal(filePath, data, delimiter, encodingStr);
        }

        public static DataTable ReadCsvFile(string filePath, DelimitatorOptions delimiter, bool includeColumnNames, string encodingStr, bool ignoreQuotes)
        {
            return UiPath.CSV.Activities.ReadCsvFile.ReadCsvFileInternal(filePath, delimiter, includeColumnNames, encodingStr, ignoreQuotes);
        }

        public static void WriteCsvFile(string filePath,
            DataTable data,
            DelimitatorOptions delimiter,
            bool addHeaders,
            string encodingStr,
            bool shouldQuote)
        {
            // CheckParams produces the path and encoding that WriteCsvFileInternal receives; the
            // raw filePath and encodingStr are not passed on, so both must pass this check first.
            UiPath.CSV.Activities.WriteCsvFile.CheckParams(filePath, out var path, encodingStr, out var encoding);
            UiPath.CSV.Activities.WriteCsvFile.WriteCsvFileInternal(path, data, delimiter, addHeaders, encoding, shouldQuote);
        }
    }
}
