/*
 * Looks up the tenant's debug overwrite for one solution resource. All tenant resource overwrites
 * for the solution context are loaded, and the one whose solution resource key matches the
 * requested key is picked.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record GetResourceDebugReferenceCommand(ISolutionContext Context, string ResourceKey) : IRequest<Overwrite?>;

public class GetResourceDebugReferenceRequestHandler : IRequestHandler<GetResourceDebugReferenceCommand, Overwrite?>
{
    private IResourceOverwritesService _resourceOverwritesService;
    private readonly ILogger<GetResourceDebugReferenceRequestHandler> _logger;

    public GetResourceDebugReferenceRequestHandler(IResourceOverwritesService resourceOverwritesService, ILogger<GetResourceDebugReferenceRequestHandler> logger)
    {
        _resourceOverwritesService = resourceOverwritesService;
        _logger = logger;
    }

    public async Task<Overwrite?> HandleAsync(GetResourceDebugReferenceCommand request, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Get resource debug reference for resource {ResourceKey} ", request.ResourceKey);
        var tenantResourceOverwriteAdapter = await _resourceOverwritesService.GetTenantResourceOverwritesAsync(request.Context, cancellationToken);
        // SingleOrDefault throws if two overwrites carry the same resource key. If none matches,
        // the result is null instead of an overwrite.
        return tenantResourceOverwriteAdapter.SingleOrDefault(o => o.SolutionResourceKey == request.ResourceKey)?.Overwrite;
    }
}
