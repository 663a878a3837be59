/*
 * Tenant-level role edit that uses only the user and role names from the base.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class EditTenantRolesUserRequest : EditRolesUserRequestBase
{
}
