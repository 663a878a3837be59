/*
 * Three pivot table row layouts; Compact is the default value.
 */
namespace UiPath.Excel
{
    public enum PivotTableLayoutRowType
    {
        Compact,
        Tabular,
        Outline
    }
}
