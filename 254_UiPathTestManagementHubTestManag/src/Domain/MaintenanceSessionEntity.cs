/*
 * Maps a maintenance session to MaintenanceSessions. It stores a MaintenanceState, optional
 * drained, suspended and ended timestamps, and creation and modification tracking. TenantId is
 * stored as a column, but the class implements only the tracking interfaces, not ITenantAware.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Domain;

[Table("MaintenanceSessions")]
public class MaintenanceSessionEntity : BaseGuidEntity, ICreationTracking, IModificationTracking
{
    /// <summary>
    /// Column names come from nameof, so renaming a property also renames the column it maps to,
    /// and the schema must follow.
    /// </summary>
    [Column(nameof(TenantId))]
    public Guid TenantId { get; set; }

    [Column(nameof(State))]
    public MaintenanceState State { get; set; }

    [Column(nameof(DrainedAt))]
    public DateTime? DrainedAt { get; set; }

    [Column(nameof(SuspendedAt))]
    public DateTime? SuspendedAt { get; set; }

    [Column(nameof(EndedAt))]
    public DateTime? EndedAt { get; set; }

    [Column(nameof(Created))]
    public DateTime Created { get; set; }

    [Column(nameof(Updated))]
    public DateTime Updated { get; set; }

    [Column(nameof(CreatedBy))]
    public Guid? CreatedBy { get; set; }

    [Column(nameof(UpdatedBy))]
    public Guid? UpdatedBy { get; set; }
}
