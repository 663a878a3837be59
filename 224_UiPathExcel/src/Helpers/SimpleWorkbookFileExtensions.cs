/*
 * Adds a lookup that finds a pivot table by exact name among a workbook's named items, optionally
 * limited to one sheet.
 */
using System;
using System.Linq;

using UiPath.Excel.Properties;

namespace UiPath.Excel.Helpers
{
    internal static class SimpleWorkbookFileExtensions
    {
        public static ExcelNamedItem GetPivotTableInfo(this ISimpleWorkbookFile workbook, string pivotTableName, string? sheet = null)
        {
            // Items of other types with the same name are ignored. When nothing matches,
            // ArgumentException is thrown.
            return workbook.NamedItems.GetNamedItems(sheet)
                .FirstOrDefault(i => i.Name == pivotTableName && i.Type == ExcelNamedItemType.PivotTable) ?? throw new ArgumentException(string.Format(UiPath_Excel.TableNotFound, pivotTableName));
        }
    }
}
