/*
 * Internal hooks for recovery outcomes: a task's acquired timeout, its running timeout, and a
 * running timeout that was retried.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    internal interface IBackgroundTasksRecoveryInterceptor
    {
        Task OnTaskAcquiredTimeout(IBackgroundTaskInfo backgroundTask);
        Task OnTaskRunningTimeout(IBackgroundTaskInfo backgroundTask);
        Task OnTaskRunningTimeoutRetried(IBackgroundTaskInfo backgroundTask);
    }
}
