/*
 * Answers a DeploymentResourcesSearchRequest by loading the solution, narrowing its resources by
 * kind, name and type, and then applying the resource service's visibility filter. The remaining
 * resources are mapped with the solution's folder dictionary into the response.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class DeploymentResourcesSearchRequestHandler : IRequestHandler<DeploymentResourcesSearchRequest, DeploymentResourcesResponse>
{
    private readonly IResourceService _resourceService;
    private readonly ILogger<DeploymentResourcesSearchRequestHandler> _logger;

    public DeploymentResourcesSearchRequestHandler(IResourceService resourceService, ILogger<DeploymentResourcesSearchRequestHandler> logger)
    {
        _resourceService = resourceService;
        _logger = logger;
    }
    public async Task<DeploymentResourcesResponse> HandleAsync(DeploymentResourcesSearchRequest request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Search deployment resources for solution {solution} by kind {kind}, type {type} and search term '{searchTerm}'", request.Context, request.Kind, request.Type, request.SearchTerm);

        var solutionDefinition = await request.Context.LoadAsync(cancellationToken);

        // Each filter is skipped when its argument is null or empty, and every comparison ignores
        // case. Kind and type must match in full, but the search term only has to appear somewhere
        // in the name, so "inv" matches "Invoices". A type filter also drops resources whose own
        // Type is empty.
        var resources = solutionDefinition.Resources
            .Where(x => string.IsNullOrEmpty(request.Kind) || x.Kind.Equals(request.Kind, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(request.SearchTerm) || x.Name.Contains(request.SearchTerm, StringComparison.OrdinalIgnoreCase))
            .Where(x => string.IsNullOrEmpty(request.Type) || (!string.IsNullOrEmpty(x.Type) && x.Type.Equals(request.Type, StringComparison.OrdinalIgnoreCase)))
            .ToList();

        // Visibility is checked after the text filters, so the service only receives the narrowed
        // list.
        var visibleResources = await _resourceService.FilterVisibleAsync(resources, cancellationToken);

        return new DeploymentResourcesResponse
        {
            Resources = Mapper.MapToDeploymentResources(solutionDefinition.GetFolderDictionary(), visibleResources)
        };
    }
}
