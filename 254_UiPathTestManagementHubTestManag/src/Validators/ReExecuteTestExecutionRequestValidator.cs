/*
 * Validates a request to re-run a whole test execution: its ID must be non-empty and its execution
 * type must not be None. It shares the execution type error code with the test case log re-run
 * validator but uses its own ID error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class ReExecuteTestExecutionRequestValidator : AbstractValidator<ReExecuteTestExecutionRequest>
    {
        public ReExecuteTestExecutionRequestValidator()
        {
            RuleFor(x => x.TestExecutionId)
                .NotEmpty()
                .WithMessage(ErrorCodes.Validation_TestManagement_TestReExecution_Id_Cannot_Be_Empty);

            RuleFor(x => x.ExecutionType)
                .Must((y) => y != ExecutionType.None)
                .WithMessage(ErrorCodes.Validation_TestManagement_TestReExecution_Type);
        }
    }
}
