/*
 * Request for deployment resources, filtered by optional kind, type and name search term.
 */
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record DeploymentResourcesSearchRequest(ISolutionContext Context, string? Kind, string? Type, string? SearchTerm) : IRequest<DeploymentResourcesResponse>;
