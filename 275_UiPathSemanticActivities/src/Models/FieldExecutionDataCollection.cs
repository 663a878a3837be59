using UiPath.Semantic.Activities.Execution.Engine.Models;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// One field execution's result as the data collection sends it, with the target application's image when it
/// was taken.
/// </summary>
internal class FieldExecutionDataCollection
{
    public string TargetImageBase64 { get; set; }

    public FieldExecutionDataCollectionPayload Data { get; set; }
}

/// <summary>
/// The execution that a field result belongs to, and the result.
/// </summary>
internal class FieldExecutionDataCollectionPayload
{
    public Guid ExecutionId { get; set; }

    public FieldExecutionResult Result { get; set; }
}
