/*
 * Gives scheduling code the task definition and flow info, and loads the tasks that triggered this
 * task from the awaiter store on demand.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class TaskScheduleContext
    {
        private readonly IBackgroundTaskAwaiterStore _awaiterStore;
        private IList<ITaskResultInfo> _triggeringTasks;

        public TaskScheduleContext(ITaskDefinition taskInfo, Model.TaskFlowInfo flowInfo, IBackgroundTaskAwaiterStore awaiterStore)
        {
            TaskInfo = taskInfo;
            FlowInfo = flowInfo;
            _awaiterStore = awaiterStore;
        }

        public ITaskDefinition TaskInfo { get; }
        public Model.TaskFlowInfo FlowInfo { get; }

        public async Task<IList<ITaskResultInfo>> GetTriggeringTasksAsync(CancellationToken ct = default)
        {
            // The store is queried with the task's Id and TenantKey on the first call and the list
            // is reused afterward; a null result is not kept, so the next call queries again.
            return _triggeringTasks ??= await _awaiterStore.GetTriggeringTasksAsync(TaskInfo.Id, TaskInfo.TenantKey, ct);
        }
    }
}
