/*
 * Lifecycle hooks around a background task's start and completion, each with a default body, so an
 * implementation overrides only the stages it needs and supplies OrderNo.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskInterceptor<TTaskInfo>
        where TTaskInfo : class, IBackgroundTaskInfo, new()
    {
        int OrderNo { get; }

        /// <summary>
        /// The default lets the task run by returning Execute.
        /// </summary>
        public Task<BackgroundTaskActionResult> HandleTaskStartingAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.FromResult(BackgroundTaskActionResult.Execute);
        }

        public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }

        public Task HandleTaskCompletingAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }

        public Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }
    }
}
