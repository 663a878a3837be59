/*
 * Validates a reported test case execution. The identifiers, the result and both timestamps are
 * required, the end must come after the start, and three free-text fields are each capped at 10000
 * characters.
 */
using FluentValidation;
using System;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Studio.Validators;
public class TestCaseExecutionRequestValidator : AbstractValidator<TestCaseExecutionRequest>
{
    public TestCaseExecutionRequestValidator()
    {
        RuleFor(x => x.AutomationId).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_AutomationId_Cannot_Be_Blank);
        // NotNull fails only on null; unlike NotEmpty, it accepts a default value.
        RuleFor(x => x.Result).NotNull().WithMessage(ErrorCodes.Validation_Studio_Result_Cannot_Be_Blank);
        RuleFor(x => x.TestCaseId).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_TestCaseId_Cannot_Be_Blank);
        RuleFor(x => x.TestExecutionId).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_TestExecutionId_Cannot_Be_Blank);
        RuleFor(x => x.ExecutionStart).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_ExecutionStart_Cannot_Be_Blank);
        RuleFor(x => x.ExecutionEnd).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_ExecutionEnd_Cannot_Be_Blank);

        // The guard skips the ordering check when either time is DateTime.MinValue, so a blank
        // date reports only its own NotEmpty error. Equal start and end times fail because
        // GreaterThan is strict.
        RuleFor(x => x.ExecutionEnd).GreaterThan(x => x.ExecutionStart)
            .When(x => x.ExecutionStart != DateTime.MinValue && x.ExecutionEnd != DateTime.MinValue)
            .WithMessage(ErrorCodes.Validation_Studio_ExecutionEnd_Cannot_Be_Before_ExecutionStart);

        // Null or empty text is skipped. A 10001-character Info fails, and the limit appears in
        // both the rule and the formatted message.
        RuleFor(x => x.Info).MaximumLength(10000).When(x => !string.IsNullOrEmpty(x.Info))
                .WithMessage(string.Format(ErrorCodes.Validation_Studio_Info_Too_Long, 10000));

        RuleFor(x => x.InputArguments).MaximumLength(10000).When(x => !string.IsNullOrEmpty(x.InputArguments))
            .WithMessage(string.Format(ErrorCodes.Validation_Studio_InputArguments_Too_Long, 10000));

        RuleFor(x => x.OutputArguments).MaximumLength(10000).When(x => !string.IsNullOrEmpty(x.OutputArguments))
            .WithMessage(string.Format(ErrorCodes.Validation_Studio_OutputArguments_Too_Long, 10000));
    }
}
