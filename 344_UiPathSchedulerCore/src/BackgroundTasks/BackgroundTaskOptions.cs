using Newtonsoft.Json;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Fields left null take defaults elsewhere; UniqueId is the one used to deduplicate inserts.
/// </summary>
public class BackgroundTaskOptions : BaseTaskOptions
{
    public BackgroundTaskOptions()
    {
    }

    /// <summary>
    /// Optional identifier for the background task
    /// 
    /// If specified, <see cref="BackgroundTaskServices"/> will not create new task entries for a <see cref="UniqueId"/> which is already in the persistent storage.
    /// Use this option in scenarios where you want to ensure that you do not add duplicate tasks.
    /// </summary>
    public Guid? UniqueId { get; set; }

    /// <summary>
    /// Context property indicating a tenant id.
    /// </summary>
    public KeyValue? TenantId { get; set; }

    /// <summary>
    /// Context property indicating a user id.
    /// </summary>
    public KeyValue? UserId { get; set; }

    /// <summary>
    /// Optional correlation id used for background task tracing.
    /// </summary>
    public Guid? CorrelationId { get; set; }

    /// <summary>
    /// Optional context properties largely used for background task tracing.
    /// </summary>
    public ContextProperties? ContextProperties { get; set; }

    /// <summary>
    /// Schedule at a future date UtcNow.
    /// </summary>
    public DateTime? ScheduledTime { get; set; }

    private string _schedule;

    /// <summary>
    /// Cron expression (minute, hour, day of month, month, day of week; UTC): the task is
    /// scheduled at its next occurrence after now.
    /// </summary>
    [JsonIgnore]
    public string Schedule
    {
        get => _schedule;
        set
        {
            _schedule = value;
            ScheduledTime = value == null ? null : Cronos.CronExpression.Parse(value).GetNextOccurrence(DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Used if the task should be assigned in advance to another coordinator.
    /// </summary>
    public Guid? AcquiredBy { get; set; }

    // Timeout after which the background task execution will be restarted.
    public TimeSpan? AcquiredTimeout { get; set; }

    /// <summary>
    /// Group of background tasks to be processed in the same execution flow.
    /// </summary>
    public string DeduplicationScope { get; set; }

    /// <summary>
    /// Add the background task to task flow internally.
    /// </summary>
    public Guid? TaskFlowId { get; set; }
}
