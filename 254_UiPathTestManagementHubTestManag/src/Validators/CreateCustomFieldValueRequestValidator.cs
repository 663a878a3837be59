/*
 * Validates a custom field value request. ObjectId must be non-empty, Name gets the shared name
 * rule with 20 as its argument, and Value is capped at 255 characters.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class CreateCustomFieldValueRequestValidator : AbstractValidator<CreateCustomFieldValueRequest>
{
    public CreateCustomFieldValueRequestValidator()
    {
        RuleFor(x => x.ObjectId).NotEmpty().WithMessage(ErrorCodes.Validation_TestManagement_Invalid_Object_Type);

        CustomValidationRules.ValidateName(RuleFor(x => x.Name), 20);

        // Null passes MaximumLength, while a 256-character value fails.
        RuleFor(x=> x.Value)
            .MaximumLength(255).WithMessage(ErrorCodes.Validation_TestManagement_Value_Too_Long);
    }
}
