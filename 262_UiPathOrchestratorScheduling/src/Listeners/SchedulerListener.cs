using System;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Timing;
using Castle.Core.Logging;
using Quartz;
using Quartz.Listener;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Alerts.Model;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Webhooks;

namespace UiPath.Orchestrator.Scheduling.Listeners
{
    /// <summary>
    /// Reacts to process schedule triggers that Quartz has finalized, meaning they will never fire
    /// again, and disables their schedules.
    /// </summary>
    public class SchedulerListener : SchedulerListenerSupport, ITransientDependency
    {
        private const string Default = "DEFAULT";

        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly Lazy<ProcessSchedulesManager> _processSchedulesManager; // avoid circular dependencies
        private readonly ILogger _logger;

        public SchedulerListener(IUnitOfWorkManager unitOfWorkManager, Lazy<ProcessSchedulesManager> processSchedulesManager, ILogger logger)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _processSchedulesManager = processSchedulesManager;
            _logger = logger;
        }

        /// <summary>
        /// Determines which schedules should be disabled for a given finalized <see cref="ITrigger"/>
        /// </summary>
        /// <param name="schedule">
        /// The <see cref="UiProcessSchedule"/> relating to the <see cref="ITrigger"/> instance which was finalized
        /// </param>
        /// <returns>True if the corresponding schedule should be disabled, otherwise false</returns>
        /// <remarks>
        /// This method is also used in other places by leveraging a safe assumption:
        /// If the <see cref="UiProcessSchedule"/> is for a QUEUE schedule and the corresponding parameter <see cref="ITrigger.EndTimeUtc"/> has a value then
        /// the queue schedule has an END DATE
        /// </remarks>
        public static bool ShouldDisableScheduleForFinalizedTrigger(UiProcessSchedule schedule)
        {
            // Schedules of type QUEUE have a least two values for <see cref="ITrigger.EndTimeUtc"/>
            // - DateTime.MaxValue - if no End Date is specified in the UI
            // - a valid dateTime if an End Date is specified
            // It's safe to assume that the trigger would have been finalized if InternalSchedule.StopProcessDate is not null
            if (schedule.QueueDefinitionId.HasValue)
            {
                // A queue schedule with no stop date never ends by date, so its finalized trigger
                // does not disable it.
                if (schedule.StopProcessDate == null)
                {
                    return false;
                }

                // When the schedule has a QueueDefinitionId the internal trigger is actually a CronTrigger
                // CronTrigger.EndTimeUtc will hold the value MaxDateTime.UtcDateTime - DateTime.MaxValue
                var utcEndDate = TimeZoneInfo.ConvertTimeToUtc(
                    DateTime.SpecifyKind(schedule.StopProcessDate.Value, DateTimeKind.Unspecified),
                    TimeZoneInfo.FindSystemTimeZoneById(schedule.TimeZoneId));
                return utcEndDate < Clock.Now;
            }

            // it's guaranteed to always be an END DATE
            return true;
        }

        /// <summary>
        /// Only the DEFAULT group holds process schedules. System jobs live in a different group
        /// and are ignored.
        /// </summary>
        public override Task TriggerFinalized(ITrigger trigger, CancellationToken cancellationToken = default)
        {
            if (trigger.JobKey.Group == Default)
            {
                // The work runs off the Quartz thread, and database access does not delay the
                // scheduler's callback.
                FireAndForget(
                    () => DisableProcessScheduleForTriggerAsync(trigger)
                );
            }
            return Task.CompletedTask;
        }

        public override Task SchedulerError(string msg, SchedulerException cause, CancellationToken cancellationToken = default)
        {
            // Logging failures are swallowed so that nothing is thrown back into Quartz.
            try
            {
                _logger.Error(msg ?? "Scheduler error", cause);
            }
            catch
            {

            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Only an enabled schedule is changed. A missing or disabled one is left as it is, and the
        /// unit of work is still completed.
        /// </summary>
        private async Task DisableProcessScheduleForTriggerAsync(ITrigger trigger)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                var schedule = await GetScheduleAsync(trigger);
                if (schedule?.Enabled == true)
                {
                    if (ShouldDisableScheduleForFinalizedTrigger(schedule))
                    {
                        _logger.Info($"Disabling schedule {schedule.Id} because it will never fire again. The schedule ends at {trigger.EndTimeUtc}");
                        await _processSchedulesManager.Value.SetEnabledAsync(new long[] { schedule.Id }, false);
                    }
                    else
                    {
                        _logger.Info($"Skipping disabling schedule {schedule.Id} as it is associated with Queue {schedule.QueueDefinitionId} and was fired due to a Queue event.");
                    }
                }
                await uow.CompleteAsync();
            }
        }

        /// <summary>
        /// The schedule is matched by ExternalJobKey equal to the trigger's job name. Related
        /// entities are not loaded.
        /// </summary>
        private Task<UiProcessSchedule> GetScheduleAsync(ITrigger trigger)
        {
            return
                _processSchedulesManager
                    .Value
                    .FindAll(null)
                    .FirstOrDefaultAsync(s => s.ExternalJobKey == trigger.JobKey.Name);
        }

        /// <summary>
        /// Exceptions are logged and swallowed. A failure inside the log call is swallowed too, so
        /// the background task never faults.
        /// </summary>
        private void FireAndForget(Func<Task> task)
        {
            Task.Run(async () =>
            {
                try
                {
                    await task();
                }
                catch (Exception ex)
                {
                    try
                    {
                        _logger.Error("TriggerFinalized error", ex);
                    }
                    catch
                    {
                    }
                }                
            });
        }
    }
}
