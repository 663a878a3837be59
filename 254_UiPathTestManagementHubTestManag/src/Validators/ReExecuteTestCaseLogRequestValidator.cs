/*
 * Validates a request to re-run test case logs: the list of log IDs and the execution ID must both
 * be non-empty, and the execution type must not be None. Each failing rule reports its ErrorCodes
 * value as the message, and FluentValidation runs all three rules and collects every failure.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class ReExecuteTestCaseLogRequestValidator : AbstractValidator<ReExecuteTestCaseLogRequest>
    {
        public ReExecuteTestCaseLogRequestValidator()
        {
            RuleFor(x => x.TestCaseLogIds)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestReExecution_TestCaseLogIds_Cannot_Be_Empty);

            RuleFor(x => x.TestExecutionId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestReExecution_TestExecutionId_Cannot_Be_Empty);

            // ExecutionType.None is refused, so a re-run has to pick one concrete type.
            RuleFor(x => x.ExecutionType)
                .Must((y) => y != ExecutionType.None)
                .WithMessage(ErrorCodes.Validation_TestManagement_TestReExecution_Type);
        }
    }
}
