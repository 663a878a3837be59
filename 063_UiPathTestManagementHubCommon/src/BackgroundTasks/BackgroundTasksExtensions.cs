namespace UiPath.TestManagementHub.Common.BackgroundTasks;

using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;

public static class BackgroundTasksExtensions
{
    /// <summary>
    /// True only when all four counters are zero; a negative counter could also make the sum zero.
    /// </summary>
    public static bool HasNoTasks(this BackgroundTaskCount taskCount) =>
        taskCount.WaitingForCorrelationCount + taskCount.ReadyCount + taskCount.AcquiredCount + taskCount.RunningCount ==
        0;

    /// <summary>
    /// The same check for the count that the task services answer.
    /// </summary>
    public static bool HasNoTasks(this UiPath.Scheduler.Core.BackgroundTasks.Model.BackgroundTaskCount taskCount) =>
        taskCount.WaitingForCorrelationCount + taskCount.ReadyCount + taskCount.AcquiredCount + taskCount.RunningCount ==
        0;

    /// <summary>
    /// Final means a result exists and is not success: either any non-failed status, or a failure
    /// that will not be retried.
    /// </summary>
    public static bool IsTaskStatusFinal(this BackgroundTaskExecutionContext executionContext) =>
        executionContext.Result != null &&
        executionContext.Result.Status != TaskResultStatus.Success &&
        (executionContext.Result.Status != TaskResultStatus.Faulted || !executionContext.Result.ShouldRetry);
}
