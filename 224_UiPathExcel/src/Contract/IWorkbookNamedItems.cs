/*
 * Declares listing named items, optionally for one sheet, as well as a table's fields, one row of
 * a range and a sheet's first row, all as ExcelNamedItem sequences.
 */
using System.Collections.Generic;

namespace UiPath.Excel.Contract
{
    public interface IWorkbookNamedItems
    {
        IEnumerable<ExcelNamedItem> GetNamedItems(string sheetName = null);

        IEnumerable<ExcelNamedItem> GetTableFields(string tableName, string sheetName = null);

        IEnumerable<ExcelNamedItem> ReadRangeRow(string sheetName, string rangeAddress, int row);

        IEnumerable<ExcelNamedItem> ReadFirstRow(string sheetName);
    }
}
