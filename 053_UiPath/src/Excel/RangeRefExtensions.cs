/*
 * Helpers that turn range references into their internal interface or into an ExcelRangeInfo, and
 * that test whether a range spans its whole worksheet.
 */
using System.Linq;

namespace UiPath.Excel
{
    internal static class RangeRefExtensions
    {
        internal static IInternalRangeRef AsInternal(this IReadRangeRef instance)
        {
            return (IInternalRangeRef)instance;
        }

        internal static ExcelRangeInfo GetExcelRangeInfo(this IReadRangeRef range)
        {
            // Type and Name both come from the internal RangeType, so the range must implement
            // IInternalRangeRef.
            return new ExcelRangeInfo
            {
                Name = GetRangeName(range),
                WorksheetName = range.Worksheet,
                Type = ((IInternalRangeRef)range).RangeType,
                Address = range.Address,
            };
        }

        internal static bool CoversTheEntireSheet(this IReadWriteRangeRef rwRange)
        {
            if (rwRange is ISheetRef)
            {
                return true;
            }

            // Normalises the address by removing ExcelConstants.AbsoluteCellReference and
            // upper-casing it, e.g. "a1:c10" becomes "A1:C10". The result is then compared by
            // exact string equality against each address the workbook lists for the sheet.
            var address = rwRange.Address.Replace(ExcelConstants.AbsoluteCellReference, string.Empty).ToUpper();

            return rwRange.AsInternal().Parent.GetWorkbook().WorksheetOperations.GetSheetAddresses(rwRange.Worksheet).Any(addr => addr == address);
        }

        private static string GetRangeName(IReadRangeRef range)
        {
            var internalRange = range.AsInternal();
            switch (internalRange.RangeType)
            {
                case ExcelRangeType.Table:
                    return ((ITableRef)range).TableName;
                case ExcelRangeType.PivotTable:
                    return ((IPivotTableRef)range).TableName;
                case ExcelRangeType.Sheet:
                    return ((ISheetRef)range).Name;
                // Plain ranges, DataTable-backed values and any other type are named by their
                // address.
                default:
                {
                    return range.Address;
                }
            }
        }
    }
}
