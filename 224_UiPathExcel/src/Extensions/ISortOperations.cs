/*
 * Contract for sorting a range by a descriptor, with the option of skipping its first row.
 */
namespace UiPath.Excel.Extensions
{
    public interface ISortOperations
    {
        void SortRange(RangeWrapper range, SortXDescriptor descriptor, bool shouldSkipFirstRow = false);
    }
}
