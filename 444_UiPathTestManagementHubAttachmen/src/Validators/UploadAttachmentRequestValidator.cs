/*
 * Validates an upload request by requiring a file and then checking its length against the
 * configured upload size limit.
 */
using System;
using FluentValidation;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Attachment.Validators
{
    public class UploadAttachmentRequestValidator : AbstractValidator<UploadAttachmentRequest>
    {
        public UploadAttachmentRequestValidator(IOptions<StorageConfiguration> storageConfiguration)
        {
            var config = storageConfiguration?.Value
                ?? throw new ArgumentException($"{nameof(storageConfiguration)}");

            // The size rule sits in DependentRules, so it runs only after File passes NotNull and
            // never reads Length from a null file.
            RuleFor(msg => msg.File).NotNull()
                .WithMessage(ErrorCodes.Validation_Attachment_NoFile)
                .DependentRules(() =>
                {
                    // The limit is scaled by 1048576 as a long. For example, 10 gives 10485760
                    // bytes, and a file of exactly that length fails because LessThan is strict.
                    RuleFor(msg => msg.File.Length).LessThan(config.UploadSizeLimit * 1048576L)
                        .WithMessage(string.Format(ErrorCodes.Validation_Attachment_SizeLimitExceeded, config.UploadSizeLimit));
                });
        }
    }
}
