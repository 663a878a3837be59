using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Pastes a schema matching into its destination application through the driver. A matching with nothing to paste
/// (no mapping pairs a source value with a target) changes nothing, which tells the caller that the matching does
/// not fit the destination.
/// </summary>
internal class ExecuteSchemaService : IExecuteSchemaService
{
    private readonly IExecuteSchemaWithDriverService _executeSchemaWithDriverService;

    public ExecuteSchemaService(IExecuteSchemaWithDriverService executeSchemaWithDriverService)
    {
        _executeSchemaWithDriverService = executeSchemaWithDriverService;
    }

    public async Task<SchemaExecutionResultCode> ExecuteAsync(ExecuteSchemaRequest request, CancellationToken token)
    {
        var mappings = request.SchemaMatching?.Mappings ?? Array.Empty<SchemaMatchingElement>();
        if (!mappings.Any(m => m.TargetElement != null && !string.IsNullOrEmpty(m.SourceElement?.Value)))
        {
            return SchemaExecutionResultCode.NoChange;
        }

        await _executeSchemaWithDriverService.ApplyAsync(request, token);
        return SchemaExecutionResultCode.Success;
    }
}
