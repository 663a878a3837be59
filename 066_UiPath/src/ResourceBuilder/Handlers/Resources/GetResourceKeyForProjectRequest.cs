/*
 * Resolves the one resource key that belongs to a project in a solution. The solution is loaded
 * and its resources are narrowed to those with the given project key that are not excluded. The
 * resource service then keeps only the visible ones, and a key is returned only when exactly one
 * resource survives.
 */
using Microsoft.Extensions.Logging;
using UiPath;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record GetResourceKeyForProjectRequest(ISolutionContext Context, Guid ProjectKey) : IRequest<ProjectResourceKey>;

public class GetResourceKeyForProjectRequestHandler : IRequestHandler<GetResourceKeyForProjectRequest, ProjectResourceKey>
{
    private readonly IResourceService _resourceService;

    private readonly ILogger<GetResourceKeyForProjectRequestHandler> _logger;

    public GetResourceKeyForProjectRequestHandler(IResourceService resourceService, ILogger<GetResourceKeyForProjectRequestHandler> logger)
    {
        _resourceService = resourceService;
        _logger = logger;
    }

    /// <summary>
    /// The return type is nullable. Null signals that no resource matched, or that more than one
    /// did, and both cases are logged as errors.
    /// </summary>
    public async Task<ProjectResourceKey?> HandleAsync(GetResourceKeyForProjectRequest command, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation(
            "Getting resource key for project {ProjectKey} from solution {Solution}.",
            command.ProjectKey,
            command.Context);

        // NOTE: First filter by project, then remove any possible excluded packages
        var candidateResources = (await command.Context.LoadAsync(cancellationToken))
            .Resources
            .Where(r => r.ProjectKey is not null && r.ProjectKey == command.ProjectKey)
            .Where(r => !r.IsExcluded())
            .ToList();

        // NOTE: Filter out any possible excluded packages
        var filteredResources = new List<ResourceDefinition>();
        // The visibility filter's result is copied into a concrete list, which gives the Count and
        // indexer used below.
        filteredResources.AddRange(await _resourceService.FilterVisibleAsync(candidateResources, cancellationToken));
        candidateResources = filteredResources;

        if (candidateResources.Count == 0)
        {
            _logger.LogError("No resource meets the criteria for project {ProjectKey} from solution {Solution}.", command.ProjectKey, command.Context);
            return null;
        }

        // For example, two surviving resources make the log list both as "key - kind" pairs joined
        // by commas. Null is then returned rather than one being picked.
        if (candidateResources.Count > 1)
        {
            _logger.LogError(
                "More than one resource meets the criteria for project {ProjectKey} from solution {Solution}. Resources: {ResourceInfo}",
                command.ProjectKey,
                command.Context,
                string.Join(", ", candidateResources.Select(r => $"{r.Key} - {r.Kind}")));
            return null;
        }

        // Only reached with exactly one candidate, so index 0 is that resource.
        return new ProjectResourceKey { ResourceKey = candidateResources[0].Key };
    }
}
