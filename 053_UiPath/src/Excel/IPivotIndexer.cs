/*
 * Gets a pivot table's range by its name; read-only.
 */
namespace UiPath.Excel
{
    public interface IPivotIndexer
    {
        RangeValue this[string pivotTableName] { get; }
    }
}
