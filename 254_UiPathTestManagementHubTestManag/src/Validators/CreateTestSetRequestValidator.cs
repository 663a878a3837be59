/*
 * Checks a test set creation request: the project id must be present, name and description go
 * through the shared rules, and whether SourceDetails must be filled or left empty depends on
 * Source.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class CreateTestSetRequestValidator : AbstractValidator<CreateTestSetRequest>
    {
        public CreateTestSetRequestValidator()
        {
            RuleFor(x => x.ProjectId)
                .NotEmpty()
                .WithMessage(x => ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);

            CustomValidationRules.ValidateName(RuleFor(c => c.Name), 255);

            CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));

            // The two When conditions are complementary, so each request meets exactly one
            // SourceDetails rule: a ThirdParty source needs non-empty details, and any other
            // Source value with details supplied fails the second rule.
            RuleFor(c => c.SourceDetails)
                .NotEmpty()
                .When(c => c.Source == Source.ThirdParty)
                .WithMessage(x => ErrorCodes.Validation_TestManagement_SourceDetails_Cannot_Be_Empty_For_ThirdParty);

            RuleFor(c => c.SourceDetails)
                .Empty()
                .When(c => c.Source != Source.ThirdParty)
                .WithMessage(x => ErrorCodes.Validation_TestManagement_SourceDetails_Must_Be_Empty_For_Not_ThirdParty);
        }
    }
}
