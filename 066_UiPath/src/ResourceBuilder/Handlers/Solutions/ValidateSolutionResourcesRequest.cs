/*
 * Mediator request that carries an ISolutionContext and expects ValidatedSolutionResources as its
 * reply.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public record ValidateSolutionResourcesRequest(ISolutionContext Context) : IRequest<ValidatedSolutionResources>;
