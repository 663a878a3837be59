/*
 * Builds the entity view of a solution: loads a detached copy of the definition, reads
 * translations for the current UI culture and metadata for every resource, drops resources the
 * visibility filter rejects, and maps the rest to SolutionEntities. It then hands each mapped
 * resource to the resource service along with the metadata, the translations and the artefact key
 * set, and that service fills in the resource's properties.
 */
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Services.Translations;
using UiPath.Solutions.Core.Abstractions.Mediator;
using Microsoft.Extensions.Logging;
using System.Globalization;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class SolutionGetEntitiesHandler : IRequestHandler<SolutionGetEntitiesRequest, SolutionEntities>
{
    private readonly IResourceService _resourceService;
    private readonly ITranslationsReader _translationsReader;
    private readonly IMetadataReader _metadataReader;
    private readonly ILogger<SolutionGetEntitiesHandler> _logger;

    public SolutionGetEntitiesHandler(
        IResourceService resourceService,
        ITranslationsReader translationsReader,
        IMetadataReader metadataReader,
        ILogger<SolutionGetEntitiesHandler> logger)
    {
        _resourceService = resourceService;
        _translationsReader = translationsReader;
        _metadataReader = metadataReader;
        _logger = logger;
    }

    public async Task<SolutionEntities> HandleAsync(SolutionGetEntitiesRequest request, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Get solution entities for solution {Solution}", request.Context);

        var solution = await LoadSolutionDefinitionAsync(request, cancellationToken);

        // Translations follow the thread's current UI culture name; ToDictionary throws if two
        // translations share a ResourceKey.
        var translations = await _translationsReader.GetTranslationsAsync(CultureInfo.CurrentUICulture.Name, cancellationToken);
        var translationsDict = translations.ToDictionary(x => x.ResourceKey);

        // Keys come from the unfiltered list, so artefacts later hidden by the folder filter still
        // count; duplicate keys collapse in the set.
        var artefactResourceKeys = new HashSet<string>(
            solution.Resources
                .Where(x => x.IsArtefactResource)
                .Select(r => r.Key));

        // Metadata is fetched for every loaded resource because the visibility filter on the next
        // step needs it to decide what stays.
        var resourceMetadataVersionsDict = await _metadataReader.GetResourcesMetadataAsync(
            solution.Resources.Select(
                    r => r.ToResourceIdentifier())
                .ToList(), cancellationToken);

        solution.Resources = [.. solution.Resources.FilterVisibleFolderResources(resourceMetadataVersionsDict)];

        var solutionEntities = Mapper.MapToSolutionEntities(solution);

        solutionEntities.Resources.ForEach(x =>
        {
            _resourceService.SetResourceProperties(x, resourceMetadataVersionsDict, translationsDict, artefactResourceKeys);
        });

        return solutionEntities;
    }

    /// <summary>
    /// Spreads resources, folders and files into new collections, so reassigning Resources changes
    /// only this copy's collection; the elements are the same objects.
    /// </summary>
    private static async Task<SolutionDefinition> LoadSolutionDefinitionAsync(SolutionGetEntitiesRequest request, CancellationToken cancellationToken)
    {
        var solutionDefinition = await request.Context.LoadAsync(cancellationToken);

        return new SolutionDefinition
        {
            Key = solutionDefinition.Key,
            DocVersion = solutionDefinition.DocVersion,
            Resources = [.. solutionDefinition.Resources],
            Folders = [.. solutionDefinition.Folders],
            Files = [.. solutionDefinition.Files]
        };
    }
}
