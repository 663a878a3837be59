/*
 * Validates a custom field definition request against a fixed set of object types, a project that
 * must exist, and length limits. The project check calls IProjectService through MustAsync, so the
 * validator must be run with ValidateAsync; FluentValidation throws if an async rule runs under
 * synchronous Validate.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class CreateCustomFieldDefinitionRequestValidator : AbstractValidator<CreateCustomFieldDefinitionRequest>
{
    private readonly IProjectService _projectService;
    /// <summary>
    /// Only these three object types are accepted, and any other ObjectType value fails the first
    /// rule.
    /// </summary>
    private readonly List<ObjectType> _allowedObjectTypes = new () { ObjectType.TestCase, ObjectType.TestExecution, ObjectType.TestSet };

    public CreateCustomFieldDefinitionRequestValidator(IProjectService projectService)
    {
        _projectService = projectService;

        // Stop ends each rule chain at its first failure, so an empty ProjectId never reaches the
        // project lookup.
        CascadeMode = CascadeMode.Stop;

        RuleFor(x => x.ObjectType)
            .Must(objectType => _allowedObjectTypes.Contains(objectType))
            .WithMessage(ErrorCodes.Validation_CustomFieldDefinition_ObjectType_Unsupported);

        RuleFor(x => x.ProjectId)
            .NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty)
            .MustAsync(async (projectId, ct) => await CheckProjectExists(projectId))
                .WithMessage(ErrorCodes.NotFound_Project);

        RuleFor(x => x.DefaultValue)
            .MaximumLength(255).WithMessage(ErrorCodes.Validation_TestManagement_Value_Too_Long);

        CustomValidationRules.ValidateName(RuleFor(c => c.Name), 20);
        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }

    /// <summary>
    /// Returns true only when GetByIdAsync yields a non-null project for the id.
    /// </summary>
    private async Task<bool> CheckProjectExists(Guid projectId)
    {
        var project = await _projectService.GetByIdAsync(projectId);
        return project != null;
    }
}
