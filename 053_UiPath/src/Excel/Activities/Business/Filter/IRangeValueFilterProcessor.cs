/*
 * Applies a filter to one column of a range, clears one column's filter, or clears every column.
 */
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business.Filter
{
    internal interface IRangeValueFilterProcessor
    {
        /// <summary>
        /// columnNumber chooses the column in rangeValue; the workbook is passed in explicitly, not
        /// taken from the range.
        /// </summary>
        void ApplyFilter(IReadRangeRef rangeValue, int columnNumber, IExtendedWorkbook workBook, IExcelFilter filter);
        /// <summary>
        /// This takes the workbook before the column number, the reverse of ApplyFilter's order.
        /// </summary>
        void ClearColumn(IReadRangeRef rangeValue,IExtendedWorkbook workBook,int columnNumber, IExcelFilter clearFilter);
        void ClearAllColumns(IReadRangeRef rangeValue,IExtendedWorkbook workBook);
    }
}
