/*
 * Validates a project update by applying the shared name rules, with 255 passed as the argument,
 * and the shared description rules. No other field of the request is checked here.
 */
using FluentValidation;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public class UpdateProjectRequestValidator : AbstractValidator<UpdateProjectRequest>
{
    public UpdateProjectRequestValidator()
    {
        CustomValidationRules.ValidateName(RuleFor(c => c.Name), 255);
        CustomValidationRules.ValidateDescription(RuleFor(c => c.Description));
    }
}
