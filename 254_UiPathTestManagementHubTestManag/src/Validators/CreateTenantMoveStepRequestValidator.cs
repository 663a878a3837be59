/*
 * Requires a tenant-move step request to carry a non-empty name; FluentValidation's NotEmpty fails
 * on null, empty or whitespace-only strings, and nothing else is checked.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTenantMoveStepRequestValidator : AbstractValidator<CreateTenantMoveStepRequest>
{
    public CreateTenantMoveStepRequestValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TenantMove_StepName_NotEmpty);
    }
}
