/*
 * Implements IResourceBuilder as a thin facade. Metadata and translation queries go straight to
 * the injected readers. Validation, publish locations, settings and exportable items are each
 * wrapped in a request object and dispatched through SendRequestAsync on the service provider,
 * typed by request and response. The class keeps no state beyond its three injected dependencies,
 * so its calls need no particular order.
 */
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Handlers.Solutions;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Services.Translations;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ResourceBuilder;

[ExcludeFromCodeCoverage]
internal sealed class ResourceBuilder : IResourceBuilder
{
    /// <summary>
    /// Used only to dispatch request objects; the two readers are injected directly instead.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly IMetadataReader _metadataReader;
    private readonly ITranslationsReader _translationsReader;

    public const int DefaultPageSize = 100;

    public ResourceBuilder(
        IServiceProvider serviceProvider,
        IMetadataReader metadataReader,
        ITranslationsReader translationsReader)
    {
        _serviceProvider = serviceProvider;
        _metadataReader = metadataReader;
        _translationsReader = translationsReader;
    }

    public async Task<IList<ResourceMetadata>> GetResourceMetadataAsync(CancellationToken cancellationToken = default)
    {
        // The ordering is decided by the metadata reader, and its list is returned unchanged.
        return await _metadataReader.GetOrderedAsync(cancellationToken);
    }

    public async Task<IList<ServiceTranslations>> GetTranslationsAsync(string lang, CancellationToken cancellationToken = default)
    {
        // Throws ArgumentNullException for null and ArgumentException for empty or whitespace
        // input, before the reader is touched.
        ArgumentException.ThrowIfNullOrWhiteSpace(lang);

        return await _translationsReader.GetTranslationsAsync(lang, cancellationToken);
    }

    public async Task<ValidateSolutionDefinitionResponse> ValidateSolutionDefinitionAsync(Stream solutionFile, CancellationToken cancellationToken = default)
    {
        // The stream is only wrapped here, not read or disposed. The caller keeps ownership and
        // must keep it open until the await completes.
        var request = new ValidateSolutionDefinitionRequest(solutionFile);

        return await _serviceProvider.SendRequestAsync<ValidateSolutionDefinitionRequest, ValidateSolutionDefinitionResponse>(request, cancellationToken);
    }

    public async Task<IEnumerable<PublishLocationDto>> GetAvailablePublishLocationsAsync(CancellationToken cancellationToken = default)
    {
        return await _serviceProvider.SendRequestAsync<SolutionPublishLocationRequest, IEnumerable<PublishLocationDto>>(new SolutionPublishLocationRequest(), cancellationToken);
    }

    public async Task<Dictionary<string, object>> GetSettingsAsync(CancellationToken cancellationToken = default)
    {
        return await _serviceProvider.SendRequestAsync<SettingsRequest, Dictionary<string, object>>(new SettingsRequest(), cancellationToken);
    }

    public async Task<ExportableSolutionItems> GetExportableItemsAsync(string bindingsJson, CancellationToken cancellationToken = default)
    {
        // Unlike lang above, bindingsJson is not checked here, so null or empty input is passed on
        // inside the request.
        var request = new GetExportableItemsBasedOnBindingsRequest(bindingsJson);
        
        return await _serviceProvider.SendRequestAsync<GetExportableItemsBasedOnBindingsRequest, ExportableSolutionItems>(request, cancellationToken);
    }
}
