/*
 * Contract for listing named items. It can list them for the workbook or one sheet, list a table's
 * fields, or read one row of a range or a sheet's first row.
 */
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;

namespace UiPath.Excel
{
    public interface IWorkbookNamedItems
    {
        IEnumerable<ExcelNamedItem> GetNamedItems(string sheetName = null);
        IEnumerable<ExcelNamedItem> GetTableFields(string tableName, string sheetName = null);
        IEnumerable<ExcelNamedItem> ReadRangeRow(string sheetName, string rangeAddress, int row);
        IEnumerable<ExcelNamedItem> ReadFirstRow(string sheetName);
    }
}
