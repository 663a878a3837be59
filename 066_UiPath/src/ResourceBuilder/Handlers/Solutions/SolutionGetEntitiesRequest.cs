/*
 * Request carrying a solution context whose handler returns that solution's entity view.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record SolutionGetEntitiesRequest(ISolutionContext Context) : IRequest<SolutionEntities>;
