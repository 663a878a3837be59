/*
 * Command that produces resource definitions for a project, identified by name, type and key,
 * within a solution.
 */
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources;

public record GenerateArtefactResourcesCommand(ISolutionContext Context, string ProjectName, string ProjectType, Guid ProjectKey) : ICommand<IEnumerable<Models.FileDefinitions.ResourceDefinition>>;
