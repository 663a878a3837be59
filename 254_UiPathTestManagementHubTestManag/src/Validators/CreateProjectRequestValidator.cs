/*
 * Validates a project-creation request: the prefix must be non-empty and consist only of uppercase
 * letters or digits, while name and description go through shared extension rules.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateProjectRequestValidator : AbstractValidator<CreateProjectRequest>
{
    public CreateProjectRequestValidator()
    {
        RuleFor(x => x.ProjectPrefix)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectPrefix_Cannot_Be_Blank);
        // This is a separate rule from NotEmpty, so each failure carries its own message; "ABC1"
        // passes, while "Abc1" or "AB-1" fails.
        RuleFor(x => x.ProjectPrefix)
            .Matches("^[A-Z0-9]+$")
            .WithMessage(ErrorCodes.Validation_TestManagement_ProjectPrefix_Cannot_Be_Other_Than_Uppercase_Alphanumerics);
        RuleFor(c => c.Name).ValidateName();
        RuleFor(c => c.Description).ValidateDescription();
    }
}
