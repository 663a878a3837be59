using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Pastes a schema matching into its destination.
/// </summary>
internal interface IExecuteSchemaService
{
    Task<SchemaExecutionResultCode> ExecuteAsync(ExecuteSchemaRequest request, CancellationToken token);
}
