namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

/// <summary>
/// Values are implicit from 0, so order matters.
/// </summary>
public enum TenantDecommissionOperationType
{
    SoftDelete,
    HardDelete,
    Restore
}

public enum TenantDecommissionOperationStatus
{
    InProgress,
    Completed,
    Error
}
