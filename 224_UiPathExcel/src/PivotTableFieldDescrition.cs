/*
 * Names a field for a pivot table area. The subclasses mark row, column, filter or value placement
 * by their type. Only value fields also carry the aggregation Function.
 */
namespace UiPath.Excel
{
    public abstract class PivotTableFieldDescriptionBase
    {
        public string Name { get; set; }
    }

    public class RowPivotTableFieldDescription : PivotTableFieldDescriptionBase
    {
    }

    public class ColumnPivotTableFieldDescription : PivotTableFieldDescriptionBase
    {
    }

    public class FilterPivotTableFieldDescription : PivotTableFieldDescriptionBase
    {
    }

    public class ValuePivotTableFieldDescription : PivotTableFieldDescriptionBase
    {
        public PivotTableFunction Function { get; set; }
    }
}
