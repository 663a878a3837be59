namespace UiPath.Orchestrator.Retention.Queues.Features;

/// <summary>
/// A queue's retention setting as the API shows it: action, period in days (none: the default)
/// and the bucket an archive goes to.
/// </summary>
public class QueueRetentionSettingDto
{
    public long QueueDefinitionId { get; set; }

    public RetentionAction Action { get; set; }

    public int? Period { get; set; }

    public long? BucketId { get; set; }
}
