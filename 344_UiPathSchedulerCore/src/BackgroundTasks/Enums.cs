/*
 * Enumerations for what to do with a task, which lifecycle state a task is in, and its priority
 * level.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public enum BackgroundTaskAction
    {
        Execute = 0,
        Defer = 1,
        Cancel = 2,
        Delete = 3,
    }

    /// <summary>
    /// Values are spaced five apart, leaving gaps between the members.
    /// </summary>
    public enum BackgroundTaskStatus
    {
        WaitingForCorrelation = 0,
        Ready = 5,
        Acquired = 10,
        Running = 15,
        Successful = 20,
        Faulted = 25,
        Timeout = 30,
        Canceled = 35,
    }

    public enum BackgroundTaskPriority
    {
        High = 0,
        Normal = 5,
        Low = 10,
        VeryLow = 15,
        LowestPriority = 20,
    }
}
