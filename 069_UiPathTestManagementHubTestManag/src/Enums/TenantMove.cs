/*
 * Tenant move roles and states, each numbered from zero in declaration order.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum TenantMoveRole
{
    Source,
    Target
}

public enum TenantMoveState
{
    Running,
    Failed,
    Succeeded,
    Cancelled
}
