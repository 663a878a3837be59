/*
 * Validates a test-case creation request: the project id must be non-empty, and name, description
 * and version pass through shared extension rules, the same set the legacy command validator
 * applies.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTestCaseRequestValidator : AbstractValidator<CreateTestCaseRequest>
{
    public CreateTestCaseRequestValidator()
    {
        RuleFor(x => x.ProjectId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        RuleFor(c => c.Name).ValidateName();
        RuleFor(c => c.Description).ValidateDescription();
        RuleFor(c => c.Version).ValidateVersion();
    }
}
