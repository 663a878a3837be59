/*
 * Validates LinkTestSetRequest: ProjectId must be non-empty and must name a project that the
 * project service returns.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.Orchestrator.Validators;

public class LinkTestSetRequestValidator : AbstractValidator<LinkTestSetRequest>
{
    private readonly IServiceProxy<IProjectService> _projectService;

    public LinkTestSetRequestValidator(IServiceProxy<IProjectService> projectService)
    {
        _projectService = projectService;

        RuleFor(x => x.ProjectId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);

        // This MustAsync rule is separate from the emptiness rule, so under default cascade
        // settings an empty ID also reaches the lookup. Because the rule is asynchronous, the
        // validator must be run with ValidateAsync.
        RuleFor(x => x.ProjectId)
            .MustAsync(async (projectId, ct) => await CheckProjectExists(projectId))
            .WithMessage(ErrorCodes.NotFound_Project);
    }

    /// <summary>
    /// A project exists when GetByIdAsync returns a non-null result.
    /// </summary>
    private async Task<bool> CheckProjectExists(Guid projectId)
    {
        var project = await _projectService.Service.GetByIdAsync(projectId);
        return project != null;
    }
}
