/*
 * Answers a configuration query for one resource key in a solution. The handler loads the solution
 * and looks up the resource by key, throwing a not-found error with code "1000" if it is absent.
 * It then obtains the mapped configuration through a second request dispatched via the service
 * provider. Finally, it attaches that resource's overwrite data from the overwrites service before
 * returning the result.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.ResourceBuilder.Services;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// Names the solution context and the key of the resource whose configuration is wanted.
/// </summary>
public record ResourceConfigurationRequest(ISolutionContext Context, string ResourceKey) : IRequest<ResourceConfiguration>;

public class ResourceConfigurationRequestHandler : IRequestHandler<ResourceConfigurationRequest, ResourceConfiguration>
{
    private readonly IServiceProvider serviceProvider;
    private readonly IResourceOverwritesService resourceOverwritesService;
    private readonly ILogger<ResourceConfigurationRequestHandler> logger;

    public ResourceConfigurationRequestHandler(
        IServiceProvider serviceProvider,
        IResourceOverwritesService resourceOverwritesService,
        ILogger<ResourceConfigurationRequestHandler> logger)
    {
        this.serviceProvider = serviceProvider;
        this.resourceOverwritesService = resourceOverwritesService;
        this.logger = logger;
    }

    public async Task<ResourceConfiguration> HandleAsync(ResourceConfigurationRequest request, CancellationToken cancellationToken = default)
    {
        this.logger.LogInformation("Get resource configuration for resource {resourceKey} from solution {solution}", request.ResourceKey, request.Context);

        var solution = await request.Context.LoadAsync(cancellationToken);

        // SingleOrDefault returns null when there is no match but throws when two resources share
        // the key, so a duplicate key fails here rather than in the not-found branch.
        var resource = solution.Resources.SingleOrDefault(x => x.Key == request.ResourceKey);
        if (resource == null)
        {
            this.logger.LogError("Solution resource with key {resourceKey} not found in solution {solution}", request.ResourceKey, request.Context);
            // The message is built from a localizable template with the missing key as its
            // argument.
            throw new NotFoundException("1000", LocalizableMessage.Create("SolutionResourceKeyNotFound", request.ResourceKey).ToString());
        }

        // The configuration is built by the separately handled mapping request and does not
        // include overwrite data.
        var resourceConfiguration = await this.serviceProvider.SendRequestAsync<GetMappedResourceConfigurationRequest, ResourceConfiguration>(new GetMappedResourceConfigurationRequest(request.Context, resource), cancellationToken);

        // The overwrite data is set on the returned object after mapping, so it replaces any
        // ResourceOverwrite value the mapping request put there.
        resourceConfiguration.ResourceOverwrite = await this.resourceOverwritesService.GetResourceOverwriteData(request.Context, resource, cancellationToken);
        return resourceConfiguration;
    }
}
