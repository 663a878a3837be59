/*
 * Requires the project time zone in a settings update to be non-empty and to be accepted by
 * IsValidTimeZone. Each of the two rules reports its own error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public class UpdateProjectSettingsRequestValidator : AbstractValidator<UpdateProjectSettingsRequest>
{
    public UpdateProjectSettingsRequestValidator()
    {
        RuleFor(x => x.ProjectTimeZone)
            .NotEmpty()
            .WithMessage(Validation_ProjectTimezone_Cannot_Be_Empty);

        // The method group is passed as the Must predicate, so it receives the raw time zone
        // string, including a null or empty one.
        RuleFor(x => x.ProjectTimeZone)
            .Must(StringExtensions.IsValidTimeZone)
            .WithMessage(Validation_ProjectTimezone_Must_Be_Valid);
    }
}
