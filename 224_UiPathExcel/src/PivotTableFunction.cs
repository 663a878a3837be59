/*
 * Lists pivot table summary functions; Sum, the first member, is the default value.
 */
namespace UiPath.Excel
{
    public enum PivotTableFunction
    {
        Sum,
        Count,
        Average,
        Max,
        Min,
        Product,
        CountNumbers,
        StdDev,
        StdDevp,
        Var,
        Varp
    }
}
