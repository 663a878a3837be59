using System;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business;

/// <summary>
/// Column-name suggestions for the sort's columns, tied to its Range and HasHeaders; the names are
/// typed in the sort column steps one level below the sort.
/// </summary>
internal class SortXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; } = 1;
    public override string LinkPropertyName { get; } = nameof(SortX.Range);
    public override string LinkProperty2Name { get; } = nameof(SortX.HasHeaders);
    protected override Type AssociatedType { get; } = typeof(SortX);
}
