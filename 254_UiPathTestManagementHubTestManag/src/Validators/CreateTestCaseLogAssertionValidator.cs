/*
 * Validates a log assertion: the message is optional but capped at 400 characters, and the payload
 * is required and must be non-empty.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTestCaseLogAssertionValidator : AbstractValidator<CreateTestCaseLogAssertion>
{
    public CreateTestCaseLogAssertionValidator()
    {
        // The When guard skips null or empty messages; the literal 400 appears both in the rule
        // and in the formatted error text, so both must change together.
        RuleFor(x => x.Message)
            .MaximumLength(400).When(x => !string.IsNullOrEmpty(x.Message))
            .WithMessage(string.Format(ErrorCodes.Validation_Studio_Message_Too_Long, 400));

        RuleFor(x => x.Payload)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_Studio_Assertion_Message_Cannot_Be_Blank);
    }
}
