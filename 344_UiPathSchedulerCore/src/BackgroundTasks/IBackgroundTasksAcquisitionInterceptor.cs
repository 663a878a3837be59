/*
 * Internal asynchronous hook that receives the info of an enqueued background task.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    internal interface IBackgroundTasksAcquisitionInterceptor
    {
        Task OnTaskEnqueued(IBackgroundTaskInfo backgroundTaskInfo);
    }
}
