/*
 * Builds the execution context for one task run from the task, its queue store and a cancellation
 * token.
 */
using System.Threading;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskExecutionContextFactory
    {
        BackgroundTaskExecutionContext Create(IBackgroundTaskInfo taskInfo, IBackgroundTaskQueueStore queueStore, CancellationToken ct);
    }
}
