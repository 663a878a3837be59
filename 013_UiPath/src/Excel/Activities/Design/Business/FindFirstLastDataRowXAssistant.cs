/*
 * Ties the column-header assistant to FindFirstLastDataRowX, linking Range and HasHeaders.
 * ScopeDepth is left at its default of zero.
 */
using System;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business;

internal class FindFirstLastDataRowXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string LinkPropertyName { get; } = nameof(FindFirstLastDataRowX.Range);
    public override string LinkProperty2Name { get; } = nameof(FindFirstLastDataRowX.HasHeaders);
    protected override Type AssociatedType { get; } = typeof(FindFirstLastDataRowX);
}
