/*
 * Builds the artefact resources of one project within a solution, localized for the current UI
 * culture. HandleAsync loads translations, then asks SelectProjectArtefactResourcesAsync for a
 * reduced copy of the solution definition that holds only that project's artefact resources. It
 * then drops the resources the resource service reports as hidden and fetches metadata versions
 * for the rest. Finally it maps the result to SolutionEntities and fills each mapped resource from
 * the metadata and translations. Metadata is requested only after both filters, so it covers
 * exactly the resources returned.
 */
using System.Globalization;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Services.Translations;
using UiPath.Solutions.Core.Abstractions.Mediator;

using Mapper = UiPath.ResourceBuilder.Mappings.Mapper;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class GetArtefactResourcesForProjectRequestHandler : IRequestHandler<GetArtefactResourcesForProjectRequest, SolutionEntities>
{
    private readonly IResourceService _resourceService;
    private readonly ITranslationsReader _translationsReader;
    private readonly IMetadataReader _metadataReader;
    private readonly ILogger<GetArtefactResourcesForProjectRequestHandler> _logger;

    public GetArtefactResourcesForProjectRequestHandler(IResourceService resourceService,
                                                   ITranslationsReader translationsReader,
                                                   IMetadataReader metadataReader,
                                                   ILogger<GetArtefactResourcesForProjectRequestHandler> logger)
    {
        _resourceService = resourceService;
        _translationsReader = translationsReader;
        _metadataReader = metadataReader;
        _logger = logger;
    }

    public async Task<SolutionEntities> HandleAsync(GetArtefactResourcesForProjectRequest command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Getting artefact resources for project {projectKey} from solution {solution}.", command.ProjectKey, command.Context);

        var translationsList = await _translationsReader.GetTranslationsAsync(CultureInfo.CurrentUICulture.Name, cancellationToken);
        // Keyed by ResourceKey so each mapped resource can look up its text; ToDictionary throws
        // if two translations share a key.
        var translations = translationsList.ToDictionary(x => x.ResourceKey);

        var solution = await SelectProjectArtefactResourcesAsync(command, command.ProjectKey, cancellationToken);

            // Replaces the set with only the visible resources, so the metadata lookup and mapping
            // below see the filtered set.
            solution.Resources = (await _resourceService.FilterVisibleAsync(solution.Resources, cancellationToken)).ToHashSet();

        var resourceMetadataVersionsDict = await _metadataReader.GetResourcesMetadataAsync(
            solution.Resources.Select(r => r.ToResourceIdentifier()),
            cancellationToken);

        var resourcesMapped = Mapper.MapToSolutionEntities(solution);

        // Fills properties on the mapped entities in place; the object returned is the one the
        // mapper produced.
        resourcesMapped.Resources.ForEach(x => _resourceService.SetResourceProperties(x, resourceMetadataVersionsDict, translations));

        return resourcesMapped;
    }

    /// <summary>
    /// Returns a new SolutionDefinition whose Resources, Folders and Files are fresh HashSets
    /// filled from the loaded definition, so removing entries from Resources leaves the loaded
    /// definition's own set untouched; equal items collapse into one entry.
    /// </summary>
    private static async Task<SolutionDefinition> SelectProjectArtefactResourcesAsync(GetArtefactResourcesForProjectRequest command, Guid projectKey, CancellationToken cancellationToken)
    {
        var solutionDefinition = await command.Context.LoadAsync(cancellationToken);

        var resources = new HashSet<ResourceDefinition>();
        foreach (var resource in solutionDefinition.Resources)
        {
            resources.Add(resource);
        }

        var newSolutionDefinition = new SolutionDefinition
        {
            Key = solutionDefinition.Key,
            DocVersion = solutionDefinition.DocVersion,
            Resources = resources,
        };

        var folders = new HashSet<FolderDefinition>();
        foreach (var folder in solutionDefinition.Folders)
        {
            folders.Add(folder);
        }

        newSolutionDefinition.Folders = folders;

        var files = new HashSet<FileDefinition>();
                foreach (var file in solutionDefinition.Files)
        {
            files.Add(file);
        }
        newSolutionDefinition.Files = files;

        // Keeps a resource only when its ProjectKey matches and it is an artefact resource;
        // folders and files are not filtered.
        newSolutionDefinition.Resources.RemoveWhere(x => x.ProjectKey != projectKey || !x.IsArtefactResource);
        return newSolutionDefinition;
    }
}
