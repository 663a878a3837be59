/*
 * Places pivot values in columns or in rows; Columns is the default value.
 */
namespace UiPath.Excel
{
    public enum PivotTableValuesMode
    {
        Columns,
        Rows
    }
}
