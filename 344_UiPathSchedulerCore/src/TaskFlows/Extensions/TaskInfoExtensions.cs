using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows.Model;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="ITaskIdInfo"/>
    /// </summary>
    public static class TaskInfoExtensions
    {
        /// <summary>
        /// Extension method for mapping <see cref="ITaskIdInfo"/> to <see cref="TaskFlowInfo"/>
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static TaskFlowInfo ToTaskFlowInfo(this ITaskIdInfo task)
        {
            // A missing TaskFlowId becomes Guid.Empty rather than null.
            return new TaskFlowInfo(task.TaskFlowId.GetValueOrDefault(), task.TenantKey, task.CorrelationId);
        }
    }
}
