/*
 * Accepts a tenant object only when its Id is non-empty, and otherwise reports the invalid tenant
 * ID error code.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public sealed class TenantValidator : AbstractValidator<TenantDto>
{
    public TenantValidator()
    {
        RuleFor(x => x.Id)
            .NotEmpty()
            .WithMessage(ErrorCodes.Validation_Invalid_TenantId);
    }
}
