using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Lists what a document understanding server offers to the settings: its projects, and the extractors of a
/// project, as id and display name pairs.
/// </summary>
internal interface IDocumentUnderstandingDiscoveryService
{
    Task<IReadOnlyCollection<KeyValuePair<string, string>>> GetProjectsAsync(DUModel model, CancellationToken token);

    Task<IReadOnlyCollection<KeyValuePair<string, string>>> GetExtractorsAsync(DUModel model, CancellationToken token);
}
