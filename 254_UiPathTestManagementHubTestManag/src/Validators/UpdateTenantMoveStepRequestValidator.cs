/*
 * Rejects a tenant move step update whose name is null, empty or whitespace, and reports the
 * step-name error code. No other field is checked.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Validators;
public class UpdateTenantMoveStepRequestValidator : AbstractValidator<UpdateTenantMoveStepRequest>
{
    public UpdateTenantMoveStepRequestValidator()
    {
        RuleFor(x => x.Name)
            .NotEmpty()
            .WithMessage(Validation_TenantMove_StepName_NotEmpty);
    }
}
