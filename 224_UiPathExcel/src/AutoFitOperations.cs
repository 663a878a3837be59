/*
 * Resizes column widths and row heights to fit their content on the current worksheet of the
 * shared ExtendedWorkbookApplication. It can fit a cell address, a named table, a pivot table or
 * the whole sheet. The table and pivot table variants first resolve the table's address, then hand
 * it to AutoFitRange, so every range fit goes through one path. AutoFitSheet fits the worksheet's
 * entire Columns and Rows directly. Each operation ends by calling AutoSaveWorkbook.
 */
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Activities;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    internal class AutoFitOperations : IAutoFitOperations
    {
        private readonly ExtendedWorkbookApplication _app;

        public AutoFitOperations(ExtendedWorkbookApplication app)
        {
            _app = app;
        }

        public void AutoFitRange(string range, bool columns, bool rows)
        {
            ExcelContextHelper.Execute(() =>
            {
                // The address is resolved against CurrentWorksheet, so it must be valid on that
                // sheet. The COM range is acquired in a using block so its wrapper is disposed
                // before the auto-save runs.
                using (_app.XlObject(() => _app.CurrentWorksheet.Range[range], out var rangeC, ExcelContext.Generic))
                {
                    // Columns and rows are fitted independently. If both flags are false, nothing
                    // is resized, but the workbook is still auto-saved.
                    if (columns)
                        rangeC.Columns.AutoFit();
                    if (rows)
                        rangeC.Rows.AutoFit();
                }
                _app.AutoSaveWorkbook();
            }, ExcelContext.Sheet);
        }

        public void AutoFitTable(string tableName, bool columns, bool rows)
        {
            // The table's address comes back as a string. It is then fitted by AutoFitRange, which
            // also performs the auto-save.
            using (_app.XlObject(() => _app.GetTableRange(tableName), out string range, ExcelContext.Generic))
                AutoFitRange(range, columns, rows);
        }

        public void AutoFitPivotTable(string tableName, bool columns, bool rows)
        {
            using (_app.XlObject(() => _app.GetPivotTableRange(tableName), out string range, ExcelContext.Generic))
                AutoFitRange(range, columns, rows);
        }

        public void AutoFitSheet(string sheetName, bool columns, bool rows)
        {
            if (columns)
            {
                using (_app.XlObject(() => _app.CurrentWorksheet.Columns, out var cols, ExcelContext.Generic))
                    cols.AutoFit();
            }

            if (rows)
            {
                using (_app.XlObject(() => _app.CurrentWorksheet.Rows, out var rws, ExcelContext.Generic))
                    rws.AutoFit();
            }

            // The sheet is auto-saved once, after both optional fits.
            _app.AutoSaveWorkbook();
        }
    }
}
