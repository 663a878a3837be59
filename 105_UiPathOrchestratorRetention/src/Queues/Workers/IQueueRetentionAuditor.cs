namespace UiPath.Orchestrator.Retention.Queues.Workers;

/// <summary>
/// Records audit entries for three retention outcomes: an archive written to a blob path, a
/// cleanup, and the deletion of one item.
/// </summary>
internal interface IQueueRetentionAuditor
{
    Task AuditArchivingAsync(UiQueueRetentionSetting retention, UiPath.Orchestrator.Core.Model.Blobs.BlobFilePath path);

    Task AuditCleanupAsync(UiQueueRetentionSetting retention);

    Task AuditDeletionAsync(UiDeletableQueueItem deletableItem);
}
