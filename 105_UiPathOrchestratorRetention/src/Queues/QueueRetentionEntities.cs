using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues;

/// <summary>
/// The retention setting of a queue (Discriminator 'Queue' in the RetentionSettings table).
/// </summary>
public class UiQueueRetentionSetting : UiRetentionSetting
{
    public long QueueDefinitionId { get; set; }

    public virtual UiQueueDefinition QueueDefinition { get; set; }
}

/// <summary>
/// A queue item staged for archiving: its own id is the item's place in the staging table.
/// </summary>
[Table("ArchivableQueueItems")]
public class UiArchivableQueueItem : Entity<long>, IMustHaveTenant
{
    public int TenantId { get; set; }

    public long QueueDefinitionId { get; set; }

    public long QueueItemId { get; set; }

    public Guid QueueItemKey { get; set; }

    public string Reference { get; set; }

    public ProcessingStatus Status { get; set; }

    public Priority Priority { get; set; }

    public DateTime? DueDate { get; set; }

    public DateTime? DeferDate { get; set; }

    public string History { get; set; }

    public string Comments { get; set; }

    public ReviewStatus ReviewStatus { get; set; }

    public string ReviewerName { get; set; }

    public string RobotName { get; set; }

    public DateTime? StartProcessing { get; set; }

    public DateTime? EndProcessing { get; set; }

    public ProcessingExceptionType? ProcessingExceptionType { get; set; }

    public string ProcessingExceptionReason { get; set; }

    public int SecondsInPreviousAttempts { get; set; }

    public int RetryNumber { get; set; }

    public string SpecificData { get; set; }

    public string OutputData { get; set; }
}

/// <summary>
/// A deleted queue item's record, staged by the deleter's query (DeletableQueueItems).
/// </summary>
[Table("DeletableQueueItems")]
public class UiDeletableQueueItem : Entity<long>, IMustHaveTenant
{
    public DateTime Timestamp { get; set; }

    public int TenantId { get; set; }

    public long QueueDefinitionId { get; set; }

    public int ItemCount { get; set; }

    public long? RetentionSettingId { get; set; }

    public long? QueueItemId { get; set; }

    public Guid? QueueItemKey { get; set; }

    public string Reference { get; set; }

    public ProcessingStatus? Status { get; set; }

    public DateTime? CreationTime { get; set; }

    public DateTime? StartProcessing { get; set; }

    public DateTime? EndProcessing { get; set; }

    public RetentionAction Action { get; set; }
}
