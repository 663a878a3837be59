/*
 * Validates an assertion request: Message is optional but capped at 400 characters, and Payload
 * must be present.
 */
using FluentValidation;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Studio.Validators;
public class TestCaseExecutionAssertionRequestValidator : AbstractValidator<TestCaseExecutionAssertionRequest>
{
	public TestCaseExecutionAssertionRequestValidator()
	{
		// The When guard skips null or empty messages. The 400 appears in both the rule and the
		// error text, so the two must change together.
		RuleFor(x => x.Message).MaximumLength(400).When(x => !string.IsNullOrEmpty(x.Message))
			.WithMessage(string.Format(ErrorCodes.Validation_Studio_Message_Too_Long, 400));

		RuleFor(x => x.Payload).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_Assertion_Message_Cannot_Be_Blank);
	}
}
