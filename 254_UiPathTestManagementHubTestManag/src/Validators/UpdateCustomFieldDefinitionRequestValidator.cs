/*
 * Validates a custom field definition update. The default value may be at most 255 characters, and
 * a null one passes because the length rule skips null. The name goes through the shared name
 * rules with 20 passed in, and the description through the shared description rules.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public sealed class UpdateCustomFieldDefinitionRequestValidator : AbstractValidator<UpdateCustomFieldDefinitionRequest>
{
    public UpdateCustomFieldDefinitionRequestValidator()
    {
        RuleFor(x => x.DefaultValue)
            .MaximumLength(255)
            .WithMessage(Validation_TestManagement_Value_Too_Long);
        CustomValidationRules.ValidateName(RuleFor(c => c.Name), 20);
        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }
}
