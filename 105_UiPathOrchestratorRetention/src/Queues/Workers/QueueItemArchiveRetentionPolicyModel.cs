namespace UiPath.Orchestrator.Retention.Queues.Workers;

/// <summary>
/// The archive policy writer's row: the columns of an archived queue item.
/// </summary>
public class QueueItemArchiveRetentionPolicyModel : QueueItemArchiveModel
{
}
