/*
 * Internal asynchronous hooks for a background task's execution outcomes: failing to mark it
 * running, success, fault and deferral; the last two also receive the task result.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    internal interface IBackgroundTasksExecutionInterceptor
    {
        Task OnTaskSetRunningFailed(IBackgroundTaskInfo backgroundTaskInfo, AsyncResult<bool> result);
        Task OnTaskExecuteSuccessufully(IBackgroundTaskInfo backgroundTaskInfo);
        Task OnTaskExecuteFaulted(IBackgroundTaskInfo backgroundTaskInfo,
            BackgroundTaskResult result);
        Task OnTaskExecuteDeferred(IBackgroundTaskInfo backgroundTaskInfo,
            BackgroundTaskResult result);
    }
}
