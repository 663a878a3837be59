using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    /// <summary>
    /// The orchestrator's background task service for tasks stored as <typeparamref name="T"/>;
    /// the host registers it.
    /// </summary>
    public interface IUiBackgroundTaskService<T> : IBackgroundTaskService<T>
    {
        /// <summary>
        /// Enqueues one task of the handler for each parameter, in order.
        /// </summary>
        async Task<IList<IBackgroundTaskInfo>> BulkEnqueueAsync<THandler>(IEnumerable<BulkTaskParam> tasks, CancellationToken ct = default)
            where THandler : class, IBackgroundTaskHandler
        {
            var enqueued = new List<IBackgroundTaskInfo>();
            foreach (var task in tasks)
            {
                enqueued.Add(await EnqueueAsync<THandler>(task.Arguments, task.Options, ct));
            }

            return enqueued;
        }
    }
}
