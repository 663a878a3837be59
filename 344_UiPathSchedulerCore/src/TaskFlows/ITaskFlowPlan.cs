using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// A built flow, not yet stored; scheduling stores it and starts it.
    /// </summary>
    public interface ITaskFlowPlan
    {
        Task<Guid> ScheduleAsync(CancellationToken ct = default);
    }
}
