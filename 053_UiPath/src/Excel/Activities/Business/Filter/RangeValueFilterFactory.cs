/*
 * Picks a filter processor from the internal range type of a reference.
 */
using UiPath.Excel.Extensions;

namespace UiPath.Excel.Activities.Business.Filter
{
    internal static class RangeValueFilterFactory
    {
        public static IRangeValueFilterProcessor Build(IReadRangeRef rangeValue)
        {
            var internalRangeRef = rangeValue.AsInternal();
            // Table and TableColumn share the table processor. A reference that is not an
            // ITableRef fails the cast, and unlisted types throw ArgumentException.
            return internalRangeRef.RangeType switch
            {
                ExcelRangeType.Sheet => new SheetFilterProcessor(),
                ExcelRangeType.Range => new RangeFilterProcessor(),
                ExcelRangeType.Table or ExcelRangeType.TableColumn => new TableFilterProcessor(((ITableRef)rangeValue)?.TableName),
                _ => throw new ArgumentException(string.Format(Properties.UiPath_Excel_Activities.FilterX_RangeTypeNotSupported, internalRangeRef.RangeType)),
            };
        }
    }
}
