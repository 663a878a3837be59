/*
 * Contract for clearing a range, given as a wrapper or an address, or a pivot table by name.
 */
namespace UiPath.Excel.Extensions
{
    public interface IClearOperations
    {
        void ClearRange(RangeWrapper rangeWrapper);
        void ClearRange(string rangeAddress);
        void ClearPivotTable(string pivotTableName);
    }
}
