using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Resources;

/// <summary>
/// Adds the referenced resource to the solution, or updates it from the tenant; an update is
/// saved only with the caller's confirmation.
/// </summary>
public record AddOrUpdateResourceToSolutionCommand(
    ISolutionContext Context,
    ResourceReferenceModel ResourceReference,
    bool UpdateConfirmation) : ICommand<AddOrUpdateResourceToSolutionResponse>;
