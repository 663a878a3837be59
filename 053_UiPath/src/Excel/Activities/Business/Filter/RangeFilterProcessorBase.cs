/*
 * Shared filter logic for ranges and sheets. Subclasses supply only MatchesAutoFilter, which
 * decides whether the sheet's existing autofilter belongs to the given range.
 */
using System.Diagnostics;

namespace UiPath.Excel.Activities.Business.Filter
{
    internal abstract class RangeFilterProcessorBase : IRangeValueFilterProcessor
    {
        public void ApplyFilter(
            IReadRangeRef rangeValue,
            int columnNumber,
            IExtendedWorkbook workBook,
            Contract.IExcelFilter filter)
        {
            // Checked first, so a range touching a table is rejected before any filter is removed.
            if (workBook.FilterOperations.FilterValidations.OverlapsAnyTable(rangeValue.Worksheet, rangeValue.Address))
            {
                throw new ArgumentException(Properties.UiPath_Excel_Activities.FilterX_RangeCannotOverlapAnyTable);
            }

            // A sheet holds one autofilter, so one set on a different range is removed before the
            // new one is applied.
            if (!MatchesAutoFilter(workBook, rangeValue))
            {
                workBook.FilterOperations.RemoveFilter(rangeValue.Worksheet);
            }

            workBook.FilterOperations.Filter(rangeValue.Worksheet, rangeValue.Address, columnNumber, filter);
        }

        /// <summary>
        /// With no autofilter it logs a warning and returns instead of throwing.
        /// </summary>
        public void ClearAllColumns(IReadRangeRef rangeValue, IExtendedWorkbook workBook)
        {
            if (!workBook.FilterOperations.FilterValidations.HasAutoFilter(rangeValue.Worksheet))
            {
                Trace.TraceWarning(string.Format(Properties.UiPath_Excel_Activities.FilterX_NoColumnsToClear, rangeValue.Worksheet));
                return;
            }

            workBook.FilterOperations.ClearSheetAutoFilter(rangeValue.Worksheet);
        }

        public void ClearColumn(IReadRangeRef rangeValue, IExtendedWorkbook workBook, int columnNumber, Contract.IExcelFilter clearFilter)
        {
            if (!workBook.FilterOperations.FilterValidations.HasAutoFilter(rangeValue.Worksheet))
            {
                Trace.TraceWarning(string.Format(Properties.UiPath_Excel_Activities.FilterX_NoColumnsToClear, rangeValue.Worksheet));
                return;
            }

            // Clearing only works on the range the autofilter was set on; other ranges throw.
            if (!MatchesAutoFilter(workBook, rangeValue))
            {
                throw new ArgumentException(Properties.UiPath_Excel_Activities.FilterX_CannotClearFilterAppliedOnAnotherRange);
            }

            // Clearing is done by reapplying the filter on that column with the supplied clear
            // filter.
            workBook.FilterOperations.Filter(rangeValue.Worksheet, rangeValue.Address, columnNumber, clearFilter);
        }

        protected abstract bool MatchesAutoFilter(IExtendedWorkbook workBook, IReadRangeRef rangeValue);
    }
}
