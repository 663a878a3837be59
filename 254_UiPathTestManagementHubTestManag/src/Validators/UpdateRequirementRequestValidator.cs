/*
 * Validates a requirement update with the shared name rules, passing 255, and the shared
 * description rules. Other request fields are not checked here.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public class UpdateRequirementRequestValidator : AbstractValidator<UpdateRequirementRequest>
{
    public UpdateRequirementRequestValidator()
    {
        CustomValidationRules.ValidateName(RuleFor(c => c.Name), 255);
        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }
}
