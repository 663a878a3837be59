/*
 * Lists the three outcomes a background task run can report, each with a fixed numeric value.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks;

public enum BackgroundTaskResultStatus
{
    Success = 0,
    Failed = 1,
    Continue = 2,
}
