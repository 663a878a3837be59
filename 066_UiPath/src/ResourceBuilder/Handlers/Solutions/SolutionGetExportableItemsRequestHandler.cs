/*
 * Lists a solution's exportable items. It loads a detached copy of the definition, fetches
 * metadata for all resources, keeps the resources the visibility filter passes, removes artefact
 * resources and maps the rest. Each item then gets a Value. A connection takes the resource key of
 * its matching overwrite, and those overwrites come from one separate request sent through the
 * service provider. Every other kind takes its own name.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class SolutionGetExportableItemsRequestHandler
    : IRequestHandler<SolutionGetExportableItemsRequest, ExportableSolutionItems>
{
    private readonly IMetadataReader _metadataReader;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<SolutionGetExportableItemsRequestHandler> _logger;

    public SolutionGetExportableItemsRequestHandler(IMetadataReader metadataReader,
        IServiceProvider serviceProvider, ILogger<SolutionGetExportableItemsRequestHandler> logger)
    {
        _metadataReader = metadataReader;
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public async Task<ExportableSolutionItems> HandleAsync(SolutionGetExportableItemsRequest request,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Get exportable solution items for solution {Solution}", request.Context);

        var solution = await LoadSolutionDefinitionAsync(request, cancellationToken);

        var resourceMetadataVersionsDict = await _metadataReader.GetResourcesMetadataAsync(
            solution.Resources.Select(
                    r => r.ToResourceIdentifier())
                .ToList(), cancellationToken);

        solution.Resources = [.. solution.Resources.FilterVisibleFolderResources(resourceMetadataVersionsDict)];

        // Artefacts are removed only after the visibility filter has run over the full list, and
        // only from this handler's copied collection.
        solution.Resources.RemoveWhere(r => r.IsArtefactResource);
        
        var solutionItems = Mapper.MapToExportableSolutionEntities(solution);

        await SetValueProperty(request.Context, solutionItems, cancellationToken);

        return solutionItems;
    }

    /// <summary>
    /// Sends a single overwrites request for the whole solution, then walks the mapped items once,
    /// searching the overwrites only for connection items.
    /// </summary>
    private async Task SetValueProperty(ISolutionContext solutionContext,
        ExportableSolutionItems solutionItems, CancellationToken cancellationToken)
    {
        var request = new SolutionOverwritesRequest(solutionContext);
        var overwrites =
            await _serviceProvider.SendRequestAsync<SolutionOverwritesRequest, SolutionOverwritesDto>(request,
                cancellationToken);

        foreach (var item in solutionItems.ExportableItems)
        {
            // Kind is compared case-insensitively with the enum member's name, so "connection" and
            // "CONNECTION" both count as connections.
            if (string.Equals(item.Kind, BindingsResourceType.Connection.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // The first overwrite whose SolutionResourceKey equals the item key wins; with no
                // match, or a match lacking an Overwrite, Value becomes null rather than the
                // item's name.
                var overwrite = overwrites.Resources.FirstOrDefault(r => r.SolutionResourceKey == item.Key);
                var newName = overwrite?.Overwrite?.ResourceKey;
                item.Value = newName;
            }
            else
            {
                item.Value = item.Name;
            }
        }
    }

    /// <summary>
    /// New collections are built here, so the reassignment and RemoveWhere above never touch the
    /// loaded definition's collections.
    /// </summary>
    private static async Task<SolutionDefinition> LoadSolutionDefinitionAsync(
        SolutionGetExportableItemsRequest request, CancellationToken cancellationToken)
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
