using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The semantic server's answer to a started operation: its id when the server allows it.
/// </summary>
internal class StartOperationResult
{
    public string OperationId { get; set; }

    public ConsumptionResult Result { get; set; } = ConsumptionResult.Failed;

    public bool IsSuccessful => Result == ConsumptionResult.Success;
}
