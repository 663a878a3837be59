/*
 * Declares clearing a wrapped range, a range given by address, or a pivot table.
 */
namespace UiPath.Excel.Contract;

public interface IClearOperations
{
    void ClearRange(RangeWrapper rangeWrapper);
    void ClearRange(string rangeAddress);
    void ClearPivotTable(string pivotTableName);
}
