/*
 * Tenant-level role assignment request that carries only the inherited users and role names, with
 * no project.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class AssignTenantRolesToUsersRequest : AssignRolesToUsersRequestBase
{ }
