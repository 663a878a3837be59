/*
 * Shared, tenant-scoped and fully audited shape for queue items. It covers scheduling (priority,
 * defer and due dates), processing status and review state, the assigned robot and reviewer,
 * exception details, timing, retry lineage and payload strings. Unmapped properties expose text
 * derived from the stored values or hold values that are never persisted. RowVersion acts as the
 * concurrency token and HasRiskSlaDate is computed by the database.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.Orchestrator.Core.Model.Queues;

public abstract class UiQueueItemBase : FullAuditedEntity<long>, IMustHaveTenant
{
    public Priority Priority { get; set; }
    public DateTime? DeferDate { get; set; }
    public bool HasDueDate { get; set; }
    public DateTime? DueDate { get; set; }
    public long QueueDefinitionId { get; set; }
    [ForeignKey(nameof(QueueDefinitionId))]
    public UiQueueDefinition Metadata { get; set; }
    public Guid Key { get; set; }
    [MaxLength(128)]
    public string Reference { get; set; }
    public ProcessingStatus Status { get; set; }
    public ReviewStatus ReviewStatus { get; set; }
    public long? RobotId { get; set; }
    [ForeignKey(nameof(RobotId))]
    public virtual UiRobot Robot { get; set; }
    public string ProcessingExceptionReason { get; set; }
    public string ProcessingExceptionDetails { get; set; }
    public string ProcessingExceptionAssociatedImageFilePath { get; set; }
    public DateTime? ProcessingExceptionCreationTime { get; set; }
    public ProcessingExceptionType? ProcessingExceptionType { get; set; }
    [NotMapped]
    public string ExceptionType
    {
        get
        {
            // Returns the enum member name, such as the name of the stored exception type, or an
            // empty string when no type is set.
            return ProcessingExceptionType.HasValue ? Enum.GetName(typeof(ProcessingExceptionType), ProcessingExceptionType) : string.Empty;
        }
    }
    public DateTime? StartProcessing { get; set; }
    public DateTime? EndProcessing { get; set; }
    public int SecondsInPreviousAttempts { get; set; }
    [NotMapped]
    public string ProcessingDuration
    {
        get
        {
            if (EndProcessing != null && StartProcessing != null)
            {
                // Needs both timestamps, otherwise returns an empty string. For example, a start
                // of 10:00:00 and an end of 10:00:02.5 give "2500". The invariant culture keeps a
                // dot as the decimal separator, and an end before the start yields a negative
                // value.
                return (EndProcessing.Value - StartProcessing.Value).TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }
    }
    public long? AncestorId { get; set; }
    public int RetryNumber { get; set; }
    public bool Encrypted { get; set; }
    public string SpecificData { get; set; }
    /// <summary>
    /// Not mapped, so this value never reaches the database. Only SpecificData is stored.
    /// </summary>
    [NotMapped]
    public string SpecificDataUnprotected { get; set; }
    public string Progress { get; set; }
    [NotMapped]
    public string OutputUnprotected { get; set; }
    public string Output { get; set; }
    public string AnalyticsData { get; set; }

    public int TenantId { get; set; }

    /// <summary>
    /// Timestamp marks this as the row-version concurrency token. Updates carrying a stale value
    /// fail instead of overwriting.
    /// </summary>
    [Timestamp]
    public byte[] RowVersion { get; set; }

    public long? OrganizationUnitId { get; set; }
    public long? ReviewerUserId { get; set; }

    [ForeignKey(nameof(ReviewerUserId))]
    public UiUser ReviewerUser { get; set; }
    public long? CreatorJobId { get; set; }
    public long? ExecutorJobId { get; set; }

    /// <summary>
    /// Computed by the database, so values set here are not what gets stored.
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public bool HasRiskSlaDate { get; set; }

    public DateTime? RiskSlaDate { get; set; }
}
