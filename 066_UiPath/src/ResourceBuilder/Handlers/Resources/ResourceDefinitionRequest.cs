/*
 * Returns one resource of a solution as a response model, looked up by key. A missing key is
 * logged and thrown as a not-found error with code "1000". A found resource is passed together
 * with the whole loaded solution to the mapper, which builds the result.
 */
using Microsoft.Extensions.Logging;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Mappings;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record ResourceDefinitionRequest(ISolutionContext Context, string ResourceKey) : IRequest<SolutionResource>;

public class ResourceDefinitionRequestHandler : IRequestHandler<ResourceDefinitionRequest, SolutionResource>
{
    private readonly ILogger<ResourceDefinitionRequestHandler> logger;

    public ResourceDefinitionRequestHandler(ILogger<ResourceDefinitionRequestHandler> logger)
    {
        this.logger = logger;
    }

    public async Task<SolutionResource> HandleAsync(ResourceDefinitionRequest request, CancellationToken cancellationToken = default)
    {
        this.logger.LogInformation("Get resource definition for resource {resourceKey} from solution {solution}", request.ResourceKey, request.Context);

        var solution = await request.Context.LoadAsync(cancellationToken);

        // FirstOrDefault takes the first matching resource, so a duplicate key does not throw
        // here.
        var resource = solution.Resources.FirstOrDefault(x => x.Key == request.ResourceKey);
        if (resource == null)
        {
            this.logger.LogError("Solution resource with key {resourceKey} not found in solution {solution}", request.ResourceKey, request.Context);
            throw new NotFoundException("1000", LocalizableMessage.Create("SolutionResourceKeyNotFound", request.ResourceKey).ToString());
        }

        // The mapper receives the whole solution along with the resource, not the resource alone.
        return Mapper.MapToSolutionResource(resource, solution);
    }
}
