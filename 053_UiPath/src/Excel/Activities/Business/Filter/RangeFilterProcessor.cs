
/*
 * Plain-range filter processor; a range matches the sheet's autofilter when it is that filter's
 * source range.
 */
namespace UiPath.Excel.Activities.Business.Filter
{
    internal class RangeFilterProcessor : RangeFilterProcessorBase
    {
        protected override bool MatchesAutoFilter(IExtendedWorkbook workBook, IReadRangeRef rangeValue)
        {
            return workBook.FilterOperations.FilterValidations.IsAutoFilterSourceRange(rangeValue.Worksheet, rangeValue.Address);
        }
    }
}
