/*
 * Accepts a request to run a pending execution only when its ExecutionType is Manual; any other
 * value fails with the not-supported operation error code rather than a validation one.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class ExecutePendingExecutionRequestValidator : AbstractValidator<ExecutePendingExecutionRequest>
    {
        public ExecutePendingExecutionRequestValidator()
        {
            RuleFor(x => x.ExecutionType)
                .Must(y => y == ExecutionType.Manual)
                .WithMessage(x => ErrorCodes.InvalidOperation_ExecutionType_Not_Supported);
        }
    }
}
