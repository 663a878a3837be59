/*
 * Validates the older test-case creation command, which the Obsolete attribute steers toward
 * CreateTestCaseRequestValidator; its rules match that validator: a non-empty project id plus the
 * shared name, description and version checks.
 */
using System;
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Validators;

[Obsolete("Use CreateTestCaseRequestValidator instead")]
public class CreateTestCaseLegacyValidator : AbstractValidator<CreateTestCaseLegacy>
{
    public CreateTestCaseLegacyValidator()
    {
        RuleFor(x => x.ProjectId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        RuleFor(c => c.Name).ValidateName();
        RuleFor(c => c.Description).ValidateDescription();
        RuleFor(c => c.Version).ValidateVersion();
    }
}
