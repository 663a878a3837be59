/*
 * Ties the column-header assistant to InsertColumnX, linking Range and HasHeaders. ScopeDepth is
 * left at its default of zero.
 */
using System;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business;

internal class InsertColumnXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string LinkPropertyName { get; } = nameof(InsertColumnX.Range);
    public override string LinkProperty2Name { get; } = nameof(InsertColumnX.HasHeaders);
    protected override Type AssociatedType { get; } = typeof(InsertColumnX);
}
