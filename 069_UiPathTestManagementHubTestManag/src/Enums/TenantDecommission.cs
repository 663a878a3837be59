namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

/// <summary>
/// Values are implicit from 0, so order matters.
/// </summary>
public enum TenantDecommissionOperationType
{
    SoftDelete,
    HardDelete,
    Restore,

    /// <summary>
    /// The whole decommission of a tenant that the platform asks for (its finish is reported back).
    /// </summary>
    PlatformTenantDecommission,

    /// <summary>
    /// Deleting the tenant's data, the step that a decommission starts.
    /// </summary>
    DeleteTenantData
}

public enum TenantDecommissionOperationStatus
{
    InProgress,
    Completed,
    Error
}
