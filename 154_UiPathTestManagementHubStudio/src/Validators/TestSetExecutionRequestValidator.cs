/*
 * Validates a Studio test set execution request. The name is limited to 255 characters, and the
 * result, start and finish are required. The finish must be strictly later than the start.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Studio.Localization;

namespace UiPath.TestManagementHub.Studio.Validators
{
    public class TestSetExecutionRequestValidator : AbstractValidator<TestSetExecutionRequest>
    {
        public TestSetExecutionRequestValidator()
        {
            RuleFor(c => c.Name).ValidateName(255);
            RuleFor(c => c.Description).ValidateDescription();
            RuleFor(x => x.ExecutionResult).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_ExecutionResult_Cannot_Be_Blank);
            RuleFor(x => x.ExecutionStart).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_ExecutionStart_Cannot_Be_Blank);
            RuleFor(x => x.ExecutionFinished).NotEmpty().WithMessage(ErrorCodes.Validation_Studio_ExecutionFinished_Cannot_Be_Blank);
            // The ordering check runs only when both times are set, so a missing time reports just
            // its blank error. Equal start and finish times fail, because GreaterThan is strict.
            RuleFor(x => x.ExecutionFinished).GreaterThan(x => x.ExecutionStart).When(x => x.ExecutionStart != default && x.ExecutionFinished != default)
                .WithMessage(ErrorCodes.Validation_Studio_ExecutionFinished_Cannot_Be_Before_ExecutionStart);
        }
    }
}
