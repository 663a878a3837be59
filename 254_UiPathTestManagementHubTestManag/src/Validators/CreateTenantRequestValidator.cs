/*
 * Checks a tenant-creation request by requiring both its tenant Id and its account Id to be
 * non-empty; the two rules run independently, so a request missing both gets two errors.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateTenantRequestValidator : AbstractValidator<CreateTenantRequest>
{
    public CreateTenantRequestValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_Invalid_TenantId);
        RuleFor(x => x.AccountId)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_Invalid_AccountId);
    }
}
