/*
 * Mediator command with no result that carries a solution context and the resource definitions to
 * add to it.
 */
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record AddResourceDefinitionsCommand(
    ISolutionContext Context,
    ResourceDefinition[] ResourceDefinitions
    ) : ICommand;
