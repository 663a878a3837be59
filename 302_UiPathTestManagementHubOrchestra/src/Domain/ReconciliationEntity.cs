/*
 * Maps a row of the Reconciliations table holding a tenant, a maintenance start time, an optional
 * test set execution id or batch execution key, and an optional initialization time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

/// <summary>
/// Unlike the other tenant-scoped entities here, it stores TenantId without implementing
/// ITenantAware.
/// </summary>
[Table("Reconciliations")]
public class ReconciliationEntity : BaseGuidEntity
{
    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    [Column("MaintenanceStart")]
    public DateTime MaintenanceStart { get; set; }

    [Column("TestSetExecutionId")]
    public long? TestSetExecutionId { get; set; }

    [Column("BatchExecutionKey")]
    public Guid? BatchExecutionKey { get; set; }

    [Column("InitializedAt")]
    public DateTime? InitializedAt { get; set; }

    [Column("Version")]
    public byte[] Version { get; set; }
}
