/*
 * Declares a disposable view of a workbook file that offers named items, a settable not-open flag,
 * a range's column count and metadata, and a pivot table's field names.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    public interface ISimpleWorkbookFile : IDisposable
    {
        IWorkbookNamedItems NamedItems { get; }
        bool FileIsNotOpen { get; set; }

        int GetRangeNumberOfColumns(string sheetName, string rangeAddress);
        ExcelRangeMetadata GetRange(string sheetName, string rangeAddress);

        IEnumerable<string> GetPivotTableFields(string sheetName, string pivotTableName);
    }
}
