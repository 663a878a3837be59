/*
 * Declares sorting a wrapped range by a descriptor, with an option to leave its first row out.
 */
namespace UiPath.Excel.Contract;

public interface ISortOperations
{
    void SortRange(RangeWrapper range, SortXDescriptor descriptor, bool shouldSkipFirstRow = false);
}
