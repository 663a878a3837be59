namespace UiPath.Scheduler.Core.Model;

#region Package UiPath.Scheduler.Core.Schedulers.Cron

/// <summary>
/// Snapshot of task counts by state; each count defaults to zero, so a state that was never set
/// reads as having no tasks.
/// </summary>
public class BackgroundTaskCount
{
    /// <summary>
    /// The number of tasks waiting for correlation.
    /// </summary>
    public int WaitingForCorrelationCount { get; set; }

    /// <summary>
    /// The number of tasks in the Ready state. The tasks in waiting are tasks ready to run, but which are waiting for 
    /// worker availability at the moment or were the task is sitting in the next retry attempt heap.
    /// </summary>
    public int ReadyCount { get; set; }

    /// <summary>
    /// The number of tasks in the Acquired state.
    /// </summary>
    public int AcquiredCount { get; set; }

    /// <summary>
    /// The number of tasks in the Running state.
    /// </summary>
    public int RunningCount { get; set; }

    /// <summary>
    /// The number of tasks in the Faulted state.
    /// </summary>
    public int FaultedCount { get; set; }

    /// <summary>
    /// The number of tasks counted as timed out.
    /// </summary>
    public int TimeoutCount { get; set; }
}

#endregion
