/*
 * Validates an assertion that may carry a file. It applies the same Message and Payload rules as
 * the plain assertion validator, requires a Timestamp, and caps the optional file's size using the
 * injected storage settings.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using System;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Studio.Validators;
public class TestCaseExecutionAssertionWithAttachmentRequestValidator : AbstractValidator<TestCaseExecutionAssertionWithAttachmentRequest>
{
	public TestCaseExecutionAssertionWithAttachmentRequestValidator(
		IOptions<StorageConfiguration> storageConfiguration)
	{
		RuleFor(x => x.Message).MaximumLength(400).When(x => !string.IsNullOrEmpty(x.Message))
			.WithMessage(string.Format(ErrorCodes.Validation_Studio_Message_Too_Long, 400));

		RuleFor(x => x.Payload).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_Assertion_Message_Cannot_Be_Blank);

		RuleFor(x => x.Timestamp).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_Timestamp_Cannot_Be_Blank);

        // A null options wrapper or a null Value stops construction with an ArgumentException, so
        // the limit below always has a configuration.
        var config = storageConfiguration?.Value ?? throw new ArgumentException(null, nameof(storageConfiguration));
        // The limit is counted in units of 1048576 bytes, and the L makes the product a long. With
        // a limit of 10, files up to 10485759 bytes pass. When skips the rule if no file is
        // attached, so Length is never read on null.
        RuleFor(x => x.File.Length).LessThan(config.UploadSizeLimit * 1048576L)
            .WithMessage(string.Format(ErrorCodes.Validation_Attachment_SizeLimitExceeded, config.UploadSizeLimit))
            .When(x => x.File != null);

    }

}
