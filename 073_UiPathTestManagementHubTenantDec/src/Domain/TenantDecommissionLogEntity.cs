/*
 * Entity Framework mapping of one row in TenantDecommissionLogs, which DeleteTenantDataProcessor
 * writes once per delete batch. Each row holds the batch's timing, its [schema].[table] name, the
 * processor name and the number of rows removed.
 */
using UiPath.TestManagementHub.Common.Domain;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TenantDecommission.Domain;

[Table("TenantDecommissionLogs")]
public class TenantDecommissionLogEntity : BaseGuidEntity, ICreationTracking
{
    [Column("ExecutionStarted")]
    public DateTime? ExecutionStarted { get; set; }

    [Column("ExecutionFinished")]
    public DateTime? ExecutionFinished { get; set; }

    [Column("ProcessorName")]
    public string? ProcessorName { get; set; } = null;

    [Column("RowCount")]
    public int RowCount { get; set; }

    [Column("ObjectName")]
    public string? ObjectName { get; set; } = null;

    [Column("TenantDecommissionJobId")]
    public Guid TenantDecommissionJobId { get; set; }

    /// <summary>
    /// Navigation to the owning job through TenantDecommissionJobId; the migration backs it with a
    /// foreign key to TenantDecommissionJobs.Id.
    /// </summary>
    [ForeignKey(nameof(TenantDecommissionJobId))]
    public virtual TenantDecommissionJobEntity? TenantDecommissionJob { get; set; } = null;

    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
