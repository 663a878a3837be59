/*
 * Mediator commands with no result that each name a resource, by key within a solution context, to
 * delete.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record DeleteProjectResourceCommand(ISolutionContext Context, string ResourceKey) : ICommand;

public record DeleteSolutionResourceCommand(ISolutionContext Context, string ResourceKey) : ICommand;
