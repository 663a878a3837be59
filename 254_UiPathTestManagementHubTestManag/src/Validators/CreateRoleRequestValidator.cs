/*
 * Rejects role-creation requests whose resource type is Custom and reports a custom-tenant-role
 * error; every other resource type passes, because no other property is checked.
 */
using FluentValidation;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Validators;

public class CreateRoleRequestValidator : AbstractValidator<CreateRoleRequest>
{
    public CreateRoleRequestValidator()
    {
        RuleFor(x => x.ResourceType)
         .NotEqual(RoleResourceType.Custom)
         .WithMessage(ErrorCodes.Custom_Tenant_Role_Creation_Not_Allowed);
    }
}
