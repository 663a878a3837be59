using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public abstract class BaseTaskOptions
{
    public const BackgroundTaskPriority DefaultPriority = BackgroundTaskPriority.Normal;

    /// <summary>
    /// IgnoreAndPopulate omits Normal from the JSON and restores it when the property is missing.
    /// </summary>
    [DefaultValue(BackgroundTaskPriority.Normal)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
    public BackgroundTaskPriority Priority { get; set; } = BackgroundTaskPriority.Normal;

    /// <summary>
    /// If true, the coordinator will wrap the background task in a transaction.
    /// </summary>
    [DefaultValue(false)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
    public bool RequiresTransaction { get; set; }

    // Timeout after which the task is considered failed.
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public TimeSpan? Timeout { get; set; }

    /// <summary>
    /// Maximum number of executions attempts.
    /// 0 = no retries by default (single attempt)
    /// x = maximum retries allowed.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int? MaxRetries { get; set; }

    /// <summary>
    /// Excluded from JSON because it is computed. It must be updated whenever a serialized option
    /// is added, or non-default values will be treated as defaults.
    /// </summary>
    [JsonIgnore] 
    public virtual bool HasDefaultValues => Priority == BackgroundTaskPriority.Normal
                                            && RequiresTransaction == false
                                            && Timeout == null
                                            && MaxRetries == null;
}
