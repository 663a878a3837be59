/*
 * Holds two validators for the same finish request type: one requires TestCaseId and ExecutedBy,
 * and the other requires TestCaseId and a non-null Result and also sets error codes.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class FinishTestCaseExecutionRequestValidator : AbstractValidator<FinishTestCaseExecutionRequest>
    {
        public FinishTestCaseExecutionRequestValidator()
        {
            RuleFor(x => x.TestCaseId)
                .NotEmpty()
                .WithMessage(x => ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);

            RuleFor(x => x.ExecutedBy)
                .NotEmpty()
                .WithMessage(x => ErrorCodes.Validation_TestManagement_TestCase_ExecutedBy_Cannot_Be_Blank);
        }
    }
    
    public class FinishTestCaseExecutionValidator : AbstractValidator<FinishTestCaseExecutionRequest>
    {
        public FinishTestCaseExecutionValidator()
        {
            // WithErrorCode and WithMessage bind only to NotEmpty, so a NotNull failure keeps
            // FluentValidation's default message and code; the error code set here is the
            // ErrorCodes member's name via nameof, and the message is that member's value.
            RuleFor(x => x.TestCaseId)
                    .NotNull()
                    .NotEmpty().WithErrorCode(nameof(ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank))
                    .WithMessage(x => ErrorCodes.Validation_TestManagement_TestCase_ID_Cannot_Be_Blank);

            // Result only has to be non-null; any non-null value passes.
            RuleFor(x => x.Result)
                    .NotNull().WithErrorCode(nameof(ErrorCodes.Validation_TestManagement_TestCase_Result_Cannot_Be_Blank))
                    .WithMessage(x => ErrorCodes.Validation_TestManagement_TestCase_Result_Cannot_Be_Blank);
        }
    }
}
