/*
 * Checks a rename request: the new file name must be non-empty, at most 256 characters long, and
 * free of characters the current platform forbids in file names. The last two checks run only
 * after the non-empty check passes.
 */
using System.IO;
using FluentValidation;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Attachment.Validators;

public class UpdateAttachmentRequestValidator : AbstractValidator<UpdateAttachmentRequest>
{
    public UpdateAttachmentRequestValidator()
    {
        RuleFor(cmd => cmd.NewFileName)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_Attachment_InvalidFilename_Empty)
            .DependentRules(() =>
            {
                RuleFor(cmd => cmd.NewFileName.Length)
                    .LessThanOrEqualTo(256)
                    .WithMessage($"{ErrorCodes.Validation_Attachment_InvalidFilename_TooLong}: 256");
                RuleFor(cmd => cmd.NewFileName)
                    .Must(fileName => fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                    .WithMessage(ErrorCodes.Validation_Attachment_InvalidFilename_InvalidCharacters);
            });
    }
}
