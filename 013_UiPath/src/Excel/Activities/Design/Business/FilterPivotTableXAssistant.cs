using System;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business;

/// <summary>
/// Column-name suggestions for filtering a pivot table, taken from the table's own headers.
/// </summary>
internal class FilterPivotTableXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string LinkPropertyName { get; } = nameof(FilterPivotTableX.Table);
    protected override Type AssociatedType { get; } = typeof(FilterPivotTableX);
}
