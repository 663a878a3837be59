/*
 * Tenant-level removal request that adds nothing to the base id list.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class DeleteTenantPermissionsRequest : DeletePermissionsRequestBase
{
}
