/*
 * Answers a resource statistics request by loading the solution from the request's context and
 * passing its resources through the resource service's visibility filter. It then counts the
 * remaining resources per kind and API version, giving one ResourceStats entry per group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Helpers;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public class ResourceStatsHandler : IRequestHandler<ResourceStatsRequest, List<ResourceStats>>
{
    private readonly IResourceService _ressourceService;

    public ResourceStatsHandler(IResourceService resourceService)
    {
        _ressourceService = resourceService;
    }

    public async Task<List<ResourceStats>> HandleAsync(ResourceStatsRequest request, CancellationToken cancellationToken = default)
    {
        var solution = await request.Context.LoadAsync(cancellationToken);
        // Groups are keyed on the raw API version, so two versions that map to the same namespace
        // give separate entries with equal Kind and ServiceName.
        return (await _ressourceService.FilterVisibleAsync(solution.Resources, cancellationToken)).GroupBy(r => new
                   {
                       r.Kind, r.ApiVersion
                   })
                   .Select(g => new ResourceStats()
                   {
                       Count = g.Count(),
                       Kind = g.Key.Kind,
                       ServiceName = Utils.GetNamespace(g.Key.ApiVersion)
                   })
                   .ToList();
    }
}
