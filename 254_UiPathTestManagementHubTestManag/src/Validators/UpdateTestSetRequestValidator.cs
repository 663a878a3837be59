/*
 * Validates a test set update through the shared name rules, with 255 passed in, and the shared
 * description rules. Nothing else in the request is checked.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public sealed class UpdateTestSetRequestValidator : AbstractValidator<UpdateTestSetRequest>
{
    public UpdateTestSetRequestValidator()
    {
        CustomValidationRules.ValidateName(RuleFor(c => c.Name), 255);
        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }
}
