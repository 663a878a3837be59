using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a tenant decommission command.
/// </summary>
public class DecommissionTenant : CommandBase
{
    /// <summary>
    /// Tenant Id.
    /// </summary>
    public Guid TenantId { get; set; }

    /// <summary>
    /// (Optional) A callback url which will be called if soft delete operation is successful.
    /// Only needed if soft delete was requested.
    /// </summary>
    public string CallbackUrl { get; set; } = null;

    /// <summary>
    /// Organization id.
    /// </summary>
    public Guid OrganizationId { get; set; }

    /// <summary>
    /// The time when the deletion should occur. If it's in the past, it will be immediate.
    /// Only needed if soft delete was requested.
    /// </summary>
    public DateTime DeletionTime { get; set; }

    /// <summary>
    /// If the deletion should be a hard or soft deletion.
    /// This affects the deletion of aggregate root entities (e.g. CoverageCollector, NodeSnapshot) or AuditEntries.
    /// </summary>
    public bool IsHardDelete { get; set; }
}
