using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// An indicate operation, finished or still running: its id, status and the result of the paste it ran.
/// </summary>
internal interface IIndicateOperation
{
    string Id { get; }

    IndicateOperationStatusCode StatusCode { get; }

    string StatusMessage { get; }

    SchemaMatchingExecutionResult ExecutionResult { get; }

    Task WaitForCompletionAsync();
}
