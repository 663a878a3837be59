/*
 * Rejects moving a test step to a negative position: a TargetPosition of 0 passes and -1 fails,
 * and no upper bound is checked here.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators
{
    public class MoveTestStepToPositionValidator : AbstractValidator<MoveTestStepToPositionRequest>
    {
        public MoveTestStepToPositionValidator()
        {
            RuleFor(x => x.TargetPosition)
                .GreaterThanOrEqualTo(0)
                .WithMessage(_ => ErrorCodes.Validation_TestManagement_Target_Position_GTE_0);
        }
    }
}
