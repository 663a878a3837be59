
/*
 * Whole-sheet processor that treats the sheet's autofilter as matching when it covers the used
 * range.
 */
namespace UiPath.Excel.Activities.Business.Filter
{
    internal class SheetFilterProcessor : RangeFilterProcessor
    {
        protected override bool MatchesAutoFilter(IExtendedWorkbook workBook, IReadRangeRef rangeValue)
        {
            return workBook.FilterOperations.FilterValidations.IsAutoFilterUsedRange(rangeValue.Worksheet);
        }
    }
}
