/*
 * Runs one background task: builds its execution context synchronously, or executes it
 * asynchronously to a BackgroundTaskResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTasksRunnerService
    {
        BackgroundTaskExecutionContext InitializeExecutionContext(
            IBackgroundTaskInfo backgroundTask, CancellationToken ct = default);

        Task<BackgroundTaskResult> ExecuteAsync(
            IBackgroundTaskInfo backgroundTask, CancellationToken ct = default);
    }
}
