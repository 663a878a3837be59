/*
 * Command pairing a solution context with a list of resource overwrites to edit, returning no
 * result.
 */
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Overwrites;

public record EditOverwritesCommand(
    ISolutionContext Context,
    IList<ResourceOverwriteModel> ResourceOverwrites
) : ICommand;
