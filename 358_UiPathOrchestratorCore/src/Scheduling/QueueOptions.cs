/*
 * Settings bag for queues. It holds limits on SLA, schema and item-data sizes and on upload item
 * counts, plus batch sizes, retry counts and on/off switches for SLA monitoring and cleanup. Sizes
 * are in kilobytes and durations in minutes or seconds, as each property name states.
 */
namespace UiPath.Orchestrator.Core.Scheduling;

public class QueueOptions
{
    public int MaxSlaInMinutes { get; set; }

    public int MaxSchemaFileSizeInKiloBytes { get; set; }

    public int UploadMaxNumberOfItems { get; set; }

    public bool SlaMonitoringEnabled { get; set; }

    public int MaxQueueItemSpecificDataSizeInKiloBytes { get; set; }

    public int SlaAlertQueueBatchSize { get; set; }

    public int SlaAlertJobMaxDurationSeconds { get; set; }

    public bool CleanupEnabled { get; set; }

    public int CleanupBatchSize { get; set; }

    public bool SlaMonitoringFeatureEnabledByDefault { get; set; }

    public string? ActivationSchedule { get; set; }

    public int ItemInProgressMaxMinutes { get; set; }

    public int UpdateUncompletedItemsBatchSize { get; set; }

    public int DeadlockRetryCount { get; set; }
}
