/*
 * Carries the inputs for renaming a project and changing its description inside a solution.
 */
using UiPath.ResourceBuilder.Models.Request;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Projects;
public record ProjectEditCommand(
    ISolutionContext Context,
    Guid ProjectKey,
    ProjectDetailsModel ProjectDetails) : ICommand;
