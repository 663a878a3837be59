using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder;

/// <summary>
/// Service-level operations that need no loaded solution: publish locations, metadata,
/// translations, settings and validation of a definition stream. Work on a particular solution goes
/// through ISolutionBuilder.
/// </summary>
public interface IResourceBuilder
{
    /// <summary>
    /// Gets available publish locations for resources (services, web apps, APIs).
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A list of available publish locations.</returns>
    Task<IEnumerable<PublishLocationDto>> GetAvailablePublishLocationsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets resource metadata.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A list of resource metadata.</returns>
    Task<IList<ResourceMetadata>> GetResourceMetadataAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets translations.
    /// </summary>
    /// <param name="lang">The language.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The dictionary.</returns>
    Task<IList<ServiceTranslations>> GetTranslationsAsync(string lang, CancellationToken cancellationToken = default);

    /// <summary>
    /// Validates a SolutionDefinition.
    /// </summary>
    /// <param name="solutionFile">The SolutionDefinition file as a stream.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A ValidateSolutionDefinitionResponse containing validation results.</returns>
    Task<ValidateSolutionDefinitionResponse> ValidateSolutionDefinitionAsync(Stream solutionFile, CancellationToken cancellationToken = default);

    /// <summary>
    /// Gets Orchestrator settings.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The Orchestrator settings dictionary.</returns>
    Task<Dictionary<string, object>> GetSettingsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Resolves exportable items from a bindings JSON string supplied by the caller.
    /// ISolutionBuilder.GetExportableItemsAsync, by contrast, takes no input and reads the loaded
    /// solution.
    /// </summary>
    Task<ExportableSolutionItems> GetExportableItemsAsync(string bindingsJson, CancellationToken cancellationToken = default);
}
