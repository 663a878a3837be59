using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// Adds the referenced resource, with the dependencies exported along with it, to the solution.
/// </summary>
public record AddResourceToSolutionCommand(
    ISolutionContext Context,
    ResourceReferenceModel ResourceReference) : ICommand<SolutionResource>;
