using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a decommission command.
/// </summary>
public class CreateTenantDecommissionAudit : CommandBase
{
    /// <summary>
    /// Tenant id.
    /// </summary>
    public Guid TenantId { get; set; }

    /// <summary>
    /// Operation id received by the endpoint.
    /// </summary>
    public Guid OperationId { get; set; }

    /// <summary>
    /// Operation start.
    /// </summary>
    public DateTime OperationStart { get; set; }

    /// <summary>
    /// Operation end.
    /// </summary>
    public DateTime? OperationEnd { get; set; }

    /// <summary>
    /// Callback url.
    /// </summary>
    public string CallbackUrl { get; set; } = null;

    /// <summary>
    /// Organization id.
    /// </summary>
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// If organization has decommission policy, it will be the deletion time. Otherwise, null.
    /// </summary>
    public DateTime? DeletionTime { get; set; } = null;

    /// <summary>
    /// Tenant decommission status.
    /// </summary>
    public TenantDecommissionOperationStatus OperationStatus { get; set; }

    /// <summary>
    /// Tenant decommission operation type.
    /// </summary>
    public TenantDecommissionOperationType OperationType { get; set; }
}
