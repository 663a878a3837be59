/*
 * Creates schema detection operations that all share one detection service and are already started
 * with the given request when they are returned.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class SchemaDetectionOperationFactory : ISchemaDetectionOperationFactory
{
    private readonly ISchemaDetectionService _schemaDetectionService;

    public SchemaDetectionOperationFactory(ISchemaDetectionService schemaDetectionService)
    {
        _schemaDetectionService = schemaDetectionService;
    }

    /// <summary>
    /// Callers get a running operation, so to repeat it they should use Retry once it finishes
    /// rather than Run.
    /// </summary>
    public ISchemaDetectionOperation CreateOperation(IDetectSchemaRequest request)
    {
        var operation = new SchemaDetectionOperation(_schemaDetectionService);
        operation.Run(request);
        return operation;
    }
}
