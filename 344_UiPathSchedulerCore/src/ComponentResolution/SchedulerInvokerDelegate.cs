/*
 * Untyped signature for asking a scheduler for the next execution options, with the scheduler and
 * its configuration passed as objects.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Schedules;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public delegate Task<ScheduledBackgroundTaskOptions> SchedulerInvokerDelegate(object scheduler, IScheduleInfo schedule, object configuration, ScheduleArgs scheduleArgs, CancellationToken ct);
}
