/*
 * Limits the value in a custom field value update to at most 255 characters and reports the shared
 * too-long error code. A null value passes because the length rule skips null.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public sealed class UpdateCustomFieldValueRequestValidator : AbstractValidator<UpdateCustomFieldValueRequest>
{
    public UpdateCustomFieldValueRequestValidator()
    {
        RuleFor(x => x.Value)
            .MaximumLength(255)
            .WithMessage(Validation_TestManagement_Value_Too_Long);
    }
}
