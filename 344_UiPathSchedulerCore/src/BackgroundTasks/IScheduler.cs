using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IScheduler<T> : IScheduler
{
    /// <summary>
    /// Typed counterpart that receives configuration already converted to T.
    /// </summary>
    Task<ScheduledBackgroundTaskOptions> GetNextExecutionOptionsAsync(IScheduleInfo schedule, T configuration, ScheduleArgs scheduleArgs);
}
