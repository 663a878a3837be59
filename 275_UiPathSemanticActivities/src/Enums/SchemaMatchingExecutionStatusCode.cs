namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// The outcome of running a schema matching (the paste of the source's values into the target).
/// </summary>
internal enum SchemaMatchingExecutionStatusCode
{
    Success,
    Cancelled,
    Failure,
    InvalidState,
    ExecutionFailure
}
