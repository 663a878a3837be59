/*
 * Result states recorded for a task; the values are spaced ten apart.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public enum TaskResultStatus : int
    {
        Success = 0,
        Faulted = 10,
        Canceled = 20,
        Skipped = 30,
        Continue = 40
    }
}
