/*
 * Ties the column-header assistant to RemoveDuplicatesX, linking Range and HasHeaders. ScopeDepth
 * is left at its default of zero.
 */
using System;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business;

internal class RemoveDuplicatesXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string LinkPropertyName { get; } = nameof(RemoveDuplicatesX.Range);
    public override string LinkProperty2Name { get; } = nameof(RemoveDuplicatesX.HasHeaders);
    protected override Type AssociatedType { get; } = typeof(RemoveDuplicatesX);
}
