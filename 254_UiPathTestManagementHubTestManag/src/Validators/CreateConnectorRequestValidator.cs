/*
 * Validates a connector creation request. Type and ProjectId must be non-empty, and Name and
 * Description go through the shared rules in CustomValidationRules.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class CreateConnectorRequestValidator : AbstractValidator<CreateConnectorRequest>
    {
        public CreateConnectorRequestValidator()
        {
            RuleFor(x => x.Type).NotEmpty().WithMessage(ErrorCodes.Validation_Connectors_Type_Cannot_Be_Blank);
            RuleFor(x => x.ProjectId).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_ProjectId_Cannot_Be_Empty);
            // Name gets the shared name rule with 255 as its argument.
            CustomValidationRules.ValidateName(RuleFor(c => c.Name), 255);
            CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
        }
    }
}
