/*
 * Gives a running continuation the results of the tasks that released its awaiter, fetched from
 * the awaiter store by the continuation's Id and tenant key.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class TaskContinuationContext
    {
        private readonly IAwaiterContinuationInfo _taskInfo;
        private readonly IBackgroundTaskAwaiterStore _awaiterStore;

        private IList<ITaskResultInfo> _triggeringTasks;

        public TaskContinuationContext(IAwaiterContinuationInfo taskInfo, IBackgroundTaskAwaiterStore awaiterStore)
        {
            _taskInfo = taskInfo;
            _awaiterStore = awaiterStore;
        }

        public async Task<IList<ITaskResultInfo>> GetTriggeringTasksAsync(CancellationToken ct = default(CancellationToken))
        {
            // The list is loaded on the first call and reused afterwards, but a null from the
            // store is not kept, so the next call asks the store again.
            return _triggeringTasks ??
                   (_triggeringTasks = await _awaiterStore.GetTriggeringTasksAsync(_taskInfo.Id, _taskInfo.TenantKey, ct));
        }
    }
}
