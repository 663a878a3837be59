using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// Get artefact resources resources to be generated for a project in a solution, for a given project template
/// </summary>
public record GetArtefactResourcesForProjectRequest(
    ISolutionContext Context,
    Guid ProjectKey) : IRequest<SolutionEntities>;
