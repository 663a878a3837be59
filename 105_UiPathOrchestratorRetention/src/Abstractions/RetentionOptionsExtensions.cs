using UiPath.Orchestrator.Retention.Queues;
using UiPath.Orchestrator.Retention.Releases;

namespace UiPath.Orchestrator.Retention.Abstractions;

public static class RetentionOptionsExtensions
{
    /// <summary>
    /// The setting a queue without its own one follows: delete after the default period.
    /// </summary>
    public static UiQueueRetentionSetting GetDefaultPolicy(this QueueRetentionPolicyOptions options)
        => new UiQueueRetentionSetting { Action = RetentionAction.Delete, Period = options.DefaultDeletePeriod };

    /// <summary>
    /// The setting a process without its own one follows: delete after the default period.
    /// </summary>
    public static UiReleaseRetentionSetting GetDefaultPolicy(this ReleaseRetentionPolicyOptions options)
        => new UiReleaseRetentionSetting { Action = RetentionAction.Delete, Period = options.DefaultDeletePeriod };
}
