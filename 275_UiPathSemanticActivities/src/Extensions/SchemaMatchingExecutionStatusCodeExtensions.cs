using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Extensions;

internal static class SchemaMatchingExecutionStatusCodeExtensions
{
    /// <summary>
    /// The indicate status that a finished schema matching run reports.
    /// </summary>
    public static IndicateOperationStatusCode ToIndicateOperationStatusCode(this SchemaMatchingExecutionStatusCode statusCode)
        => statusCode switch
        {
            SchemaMatchingExecutionStatusCode.Success => IndicateOperationStatusCode.Success,
            SchemaMatchingExecutionStatusCode.Cancelled => IndicateOperationStatusCode.Canceled,
            SchemaMatchingExecutionStatusCode.InvalidState => IndicateOperationStatusCode.InvalidState,
            SchemaMatchingExecutionStatusCode.ExecutionFailure => IndicateOperationStatusCode.ExecutionFailure,
            _ => IndicateOperationStatusCode.Error
        };
}
