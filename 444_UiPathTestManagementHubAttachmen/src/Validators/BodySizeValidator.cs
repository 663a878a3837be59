/*
 * Rejects a CreateAttachment whose FileSize exceeds a fixed limit. The limit is written in code
 * rather than read from configuration.
 */
#nullable disable

using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Common.Validators;

using FluentValidation;

using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Attachment.Validators
{
    public class BodySizeValidator : AbstractValidator<CreateAttachment>
    {
        public BodySizeValidator()
        {
            // The limit is 100 × 1,000,000 = 100,000,000 and is inclusive. A FileSize of exactly
            // 100,000,000 passes, and 100,000,001 fails.
            RuleFor(x => x.FileSize)
                .LessThanOrEqualTo(100 * (long)1000000)
                .WithMessage(ErrorCodes.Validation_TaskCapture_RequestBodySizeTooLarge);
        }
    }
}
