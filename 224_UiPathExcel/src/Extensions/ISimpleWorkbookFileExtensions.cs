/*
 * Looks up a pivot-table named item by exact name, optionally within one sheet, and throws
 * ArgumentException with the table-not-found message when none matches.
 */
using System;

using System.Linq;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Extensions
{
    static class ISimpleWorkbookFileExtensions
    {
        public static ExcelNamedItem GetPivotTableInfo(this ISimpleWorkbookFile workbook, string pivotTableName, string sheet = null)
            => workbook.NamedItems.GetNamedItems(sheet).FirstOrDefault(i => i.Name == pivotTableName && i.Type == ExcelNamedItemType.PivotTable)
                ?? throw new ArgumentException(string.Format(UiPath_Excel.TableNotFound, pivotTableName));

    }
}
