/*
 * Ties the column-header assistant to FilterX, linking Range and HasHeaders. Its caption is the
 * localized Range resource, and ScopeDepth stays zero.
 */
using System;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business;

internal class FilterXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string Caption => UiPath_Excel_Activities_Design.Range;
    public override string LinkPropertyName { get; } = nameof(FilterX.Range);
    public override string LinkProperty2Name { get; } = nameof(FilterX.HasHeaders);
    protected override Type AssociatedType { get; } = typeof(FilterX);
}
