/*
 * Entity Framework mapping of one tenant decommission job row in TenantDecommissionJobs, with the
 * tenant, organization and operation it belongs to, its timing, retry count, status and error
 * text.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;

namespace UiPath.TestManagementHub.TenantDecommission.Domain;

[Table("TenantDecommissionJobs")]
public class TenantDecommissionJobEntity : BaseGuidEntity, ICreationTracking, IModificationTracking
{
    [Column("OperationId")]
    public Guid OperationId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("OrganizationId")]
    public Guid OrganizationId { get; set; }

    [Column("DeletionTime")]
    public DateTime? DeletionTime { get; set; }

    [Column("Created")]
    public DateTime Created { get; set; }

    [Column("Updated")]
    public DateTime Updated { get; set; }

    [Column("ExecutionStarted")]
    public DateTime? ExecutionStarted { get; set; }

    [Column("ExecutionFinished")]
    public DateTime? ExecutionFinished { get; set; }

    [Column("CreatedBy")]
    public Guid? CreatedBy { get; set; }

    [Column("UpdatedBy")]
    public Guid? UpdatedBy { get; set; }

    [Column("CallbackUrl")]
    public string? CallbackUrl { get; set; } = null;

    [Column("RetryCount")]
    public int RetryCount { get; set; } = 0;

    /// <summary>
    /// New entities start as Created; the event handler later sets Queued and the delete processor
    /// sets Processing, both through UpdateJobAsync.
    /// </summary>
    [Column("Status")]
    public TenantDecommissionJobStatus Status { get; set; } = TenantDecommissionJobStatus.Created;

    /// <summary>
    /// Defaults to an empty string, not null.
    /// </summary>
    [Column("ErrorDetails")]
    public string ErrorDetails { get; set; } = string.Empty;
}
