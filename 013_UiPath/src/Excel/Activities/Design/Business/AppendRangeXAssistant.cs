using System;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business;

/// <summary>
/// Column-name suggestions for the starting column of an append, taken from the destination range
/// and its headers.
/// </summary>
internal class AppendRangeXAssistant : ColumnHeaderExpressionAssistant
{
    public override int ScopeDepth { get; }
    public override string LinkPropertyName { get; } = nameof(AppendRangeX.DestinationRange);
    public override string LinkProperty2Name { get; } = nameof(AppendRangeX.DestinationHasHeaders);
    protected override Type AssociatedType { get; } = typeof(AppendRangeX);
}
