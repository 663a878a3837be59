/*
 * Rejects a request to start a tenant move when its operation ID is empty, and reports the tenant
 * move error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class StartTenantMoveRequestValidator : AbstractValidator<StartTenantMoveRequest>
{
    public StartTenantMoveRequestValidator()
    {
        RuleFor(x => x.OperationId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_TenantMove_OperationIdNotEmpty);
    }
}
