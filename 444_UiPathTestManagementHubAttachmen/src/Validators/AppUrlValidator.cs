/*
 * Limits AppUrlDto.Base64 to at most MaxUrlLength characters from TaskCaptureConfiguration. The
 * limit is read once when the validator is built. The message puts the limit after the error code.
 */
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;

using FluentValidation;

using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.Attachment.Validators
{
    public class AppUrlValidator: AbstractValidator<AppUrlDto>
    {
        public AppUrlValidator(IOptions<TaskCaptureConfiguration> taskCaptureConfiguration)
        {
            // FluentValidation's Length rule does not reject a null value, so a missing Base64
            // passes this check.
            RuleFor(x => x.Base64)
                .Length(0, taskCaptureConfiguration.Value.MaxUrlLength)
                .WithMessage($"{ErrorCodes.Validation_TaskCapture_AppUrl_TooLong}: {taskCaptureConfiguration.Value.MaxUrlLength}");
        }
    }
}
