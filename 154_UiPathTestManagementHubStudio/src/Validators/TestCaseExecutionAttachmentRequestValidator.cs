/*
 * Validates an attachment upload for a test case execution. The message must be present and a file
 * is required. The file's length is compared against the configured upload limit only after the
 * file itself passes.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using System;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Studio.Validators;
public class TestCaseExecutionAttachmentRequestValidator : AbstractValidator<TestCaseExecutionAttachmentRequest>
{
    public TestCaseExecutionAttachmentRequestValidator(IOptions<StorageConfiguration> storageConfiguration)
    {
        RuleFor(x => x.TestCaseExecutionAttachmentRequestMessage).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_TestCaseExecutionAttachment_Cannot_Be_Blank);
            
        // Missing storage settings stop construction with an ArgumentException.
        var config = storageConfiguration?.Value ?? throw new ArgumentException(nameof(storageConfiguration));
            
        // DependentRules runs the size check only when NotEmpty on File succeeds, so File.Length
        // is never read on a null file. With a limit of 5, anything of 5242880 bytes or more is
        // rejected.
        RuleFor(x => x.File).NotEmpty().WithMessage(ErrorCodes.Validation_Attachment_NoFile)
                     .DependentRules(() =>
                     {
                         RuleFor(x => x.File.Length)
                             .LessThan(config.UploadSizeLimit * 1048576L)
                             .WithMessage(string.Format(ErrorCodes.Validation_Attachment_SizeLimitExceeded,config.UploadSizeLimit));
                     });
        }
    }
