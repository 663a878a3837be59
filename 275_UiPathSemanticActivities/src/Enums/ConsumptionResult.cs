using System.ComponentModel;

namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The semantic server's answer to an operation that would consume units; every answer but Success refuses it.
/// </summary>
internal enum ConsumptionResult
{
    Success,
    [Description("You have no units left for this operation.")]
    NoUnitsLeft,
    [Description("The operation is not known or has already been consumed.")]
    OperationNotFound,
    Failed
}
