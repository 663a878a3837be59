using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Detects the schema of an indicated element, expands a lazily detected schema and makes sure what a
/// detection type needs is in place before it runs.
/// </summary>
internal interface ISchemaDetectionService
{
    Task<ISchemaContext> RunDetectionAsync(IDetectSchemaRequest request, CancellationToken token);

    Task<ISchemaContext> LoadLazySchemaAsync(LoadLazySchemaRequests.LoadLazySchemaRequest request, CancellationToken token);

    Task<DetectionPrerequisitesResponse> EnsureDetectionPrerequisitesAsync(IndicateElementData elementData, DetectionType detectionType, CancellationToken token);
}
