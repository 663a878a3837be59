/*
 * Limits a result override's reason to 5120 characters; a null or shorter reason passes, and no
 * other property of the request is checked.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTestResultOverrideRequestValidator : AbstractValidator<CreateTestResultOverrideRequest>
{
    public CreateTestResultOverrideRequestValidator()
    {
        RuleFor(c => c.Reason)
            .MaximumLength(5120)
            .WithMessage(ErrorCodes.Validation_Common_Reason_Too_Long);
    }
}
