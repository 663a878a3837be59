using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.BackgroundTasks;

public sealed partial class InstrumentedBackgroundTaskHandler<THandler, TArgs, TTaskInfo>
{
    /// <summary>
    /// A task that ran to completion (done, or to go on later) counts as a success; a faulted or
    /// canceled one, or none, does not.
    /// </summary>
    private static bool BackgroundTaskResult2Boolean(BackgroundTaskResult result) => result?.RanToCompletion == true;
}
