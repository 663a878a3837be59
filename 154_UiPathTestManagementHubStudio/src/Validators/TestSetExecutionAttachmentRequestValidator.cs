/*
 * Validates a Studio test set attachment upload. A message is required, a file is required, and
 * the file must be smaller than the configured upload limit in megabytes. The limit is read once,
 * when the validator is constructed.
 */
using System;
using FluentValidation;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Studio.Localization;

namespace UiPath.TestManagementHub.Studio.Validators
{
    public class TestSetExecutionAttachmentRequestValidator : AbstractValidator<TestSetExecutionAttachmentRequest>
    {
        public TestSetExecutionAttachmentRequestValidator(IOptions<StorageConfiguration> storageConfiguration)
        {
            RuleFor(x => x.TestSetExecutionAttachmentRequestMessage).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_TestSetExecutionAttachment_Cannot_Be_Blank);

            // Fails construction with ArgumentException when the options or their Value are null,
            // so the size rule never runs without a limit.
            var config = storageConfiguration?.Value ?? throw new ArgumentException(nameof(storageConfiguration));

            RuleFor(x => x.File)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_Attachment_NoFile)
                .DependentRules(() =>
                {
                    // The 1024L literal makes the product a long, so large limits do not overflow
                    // int. For example, a limit of 10 gives 10485760 bytes, and a file of exactly
                    // that size fails because the check is strict.
                    RuleFor(x => x.File.Length)
                        .LessThan(config.UploadSizeLimit * (1024L *
                                  1024)) // 1024*1024=1048576=1mb is so that we translate the size in MB
                        .WithMessage(f => string.Format(ErrorCodes.Validation_Attachment_SizeLimitExceeded,
                            config.UploadSizeLimit));
                });
        }
    }
}
