using Abp.Notifications;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

/// <summary>
/// The data of the alert that retention failed for a queue.
/// </summary>
public class QueueRetentionAlert : NotificationData
{
    public long QueueDefinitionId { get; set; }

    public string QueueDefinitionName { get; set; }

    public string FolderFullyQualifiedName { get; set; }

    public RetentionAction RetentionAction { get; set; }

    public string Message { get; set; }
}
