/*
 * Checks a requirement-creation request: the project id must be non-empty, and name and
 * description reuse the shared ValidateName and ValidateDescription rules that project and
 * test-case validators also apply.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateRequirementRequestValidator : AbstractValidator<CreateRequirementRequest>
{
    public CreateRequirementRequestValidator()
    {
        RuleFor(x => x.ProjectId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
        RuleFor(c => c.Name).ValidateName();
        RuleFor(c => c.Description).ValidateDescription();
    }
}
