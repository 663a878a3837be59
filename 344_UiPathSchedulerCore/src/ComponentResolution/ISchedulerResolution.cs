/*
 * Describes one registered scheduler: it turns a schedule's configuration into the scheduler's
 * configuration object and calls the scheduler to get the options for the next execution.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Schedules;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public interface ISchedulerResolution
    {
        string Name { get; }
        SchedulerTypeInfo TypeInfo { get; }
        object ResolveConfiguration(IScheduleInfo schedule, System.Type schedulerResolvedType);
        Task<ScheduledBackgroundTaskOptions> InvokeGetNextExecutionOptionsAsync(IScheduler scheduler, IScheduleInfo schedule, object configuration, ScheduleArgs scheduleArgs, CancellationToken ct = default);
    }
}
