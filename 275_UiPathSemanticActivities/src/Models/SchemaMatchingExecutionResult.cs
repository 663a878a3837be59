using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// The result of running a schema matching: its status, the matching that ran (on success) and whether
/// every element of the schema was executed.
/// </summary>
internal class SchemaMatchingExecutionResult
{
    private SchemaMatchingExecutionResult(SchemaMatchingExecutionStatusCode statusCode, string statusMessage)
    {
        StatusCode = statusCode;
        StatusMessage = statusMessage;
    }

    public SchemaMatchingExecutionStatusCode StatusCode { get; }

    public string StatusMessage { get; }

    public SchemaMatching? Matching { get; private init; }

    public bool IsFullSchemaExecuted { get; private init; }

    public bool IsSuccess => StatusCode == SchemaMatchingExecutionStatusCode.Success;

    public static SchemaMatchingExecutionResult Success(SchemaMatching matching, bool isFullSchemaExecuted)
        => new(SchemaMatchingExecutionStatusCode.Success, string.Empty)
        {
            Matching = matching,
            IsFullSchemaExecuted = isFullSchemaExecuted
        };

    public static SchemaMatchingExecutionResult Fail(SchemaMatchingExecutionStatusCode statusCode, string statusMessage = null)
        => new(statusCode, statusMessage);
}
