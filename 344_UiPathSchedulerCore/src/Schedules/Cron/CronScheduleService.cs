/*
 * Finds the next run time of a cron schedule. The expression is evaluated in the configured time
 * zone, starting after the last scheduled time or now, and never before the schedule's start. Each
 * candidate is checked by the interceptors, which may veto it and name a later allowed time. The
 * search repeats until a time is accepted, the attempt limit runs out or no time remains. A
 * candidate too far in the past counts as a misfire: it is replaced by the next time after now and
 * reported to the interceptors.
 */
using NLog;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Exceptions;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Schedules.Model;
using Quartz;
using System.Threading;
using System;
using TimeZoneInfo = System.TimeZoneInfo;
using System.Runtime.CompilerServices;
using System.Collections;

namespace UiPath.Scheduler.Core.Schedules.Cron
{
    internal static class SortedSetExtensions
    {
        /// <summary>
        /// Returns a live view holding the elements from value up to 9999999, both bounds included.
        /// </summary>
        internal static SortedSet<int> TailSet(this SortedSet<int> set, int value)
        {
            return set.GetViewBetween(value, 9999999);
        }
    }

    public class ValueSet
    {
        public int theValue;
        public int pos;
    }

    /// <summary>
    /// TimeZoneId null means UTC, and MisfireTresholdSeconds takes precedence over the queue's
    /// misfire threshold.
    /// </summary>
    public class CronScheduleConfig : ScheduleConfig
    {
        public string CronExpression { get; set; }
        public string TimeZoneId { get; set; }
        public int? MisfireTresholdSeconds { get; set; }
    }

    public class CronScheduleOptions : ScheduleOptions<CronScheduleConfig>
    {
        /// <summary>
        /// Links CronScheduleConfig options to CronScheduler through the ScheduleType attribute.
        /// </summary>
        public const string SchedulerWellKnownName = "CronScheduler";

        public CronScheduleOptions()
            : base(SchedulerWellKnownName)
        {
        }
    }

    [ScheduleType(CronScheduleOptions.SchedulerWellKnownName)]
    public class CronScheduler : IScheduler<CronScheduleConfig>
    {
        protected static readonly ILogger _logger = LogManager.GetLogger(typeof(CronScheduler).FullName);
        private readonly IEnumerable<ISchedulerInterceptor> _schedulerInterceptors;
        private readonly IEnumerable<ITimeZoneResolver> _customResolvers;

        public CronScheduler(IEnumerable<ISchedulerInterceptor> schedulerInterceptors = null, IEnumerable<ITimeZoneResolver> customResolvers = null)
        {
            // Interceptors default to an empty sequence, so a scheduler built without them accepts
            // every candidate and reports misfires to no one. customResolvers stays null and is
            // passed to the time zone lookup as is.
            _schedulerInterceptors = schedulerInterceptors ?? Enumerable.Empty<ISchedulerInterceptor>();
            _customResolvers = customResolvers;
        }

        public async Task<ScheduledBackgroundTaskOptions> GetNextExecutionOptionsAsync(IScheduleInfo schedule, CronScheduleConfig configuration, ScheduleArgs scheduleArgs, CancellationToken ct = default)
        {
            if (configuration?.CronExpression == null)
            {
                throw new ArgumentNullException(nameof(configuration.CronExpression));
            }

            var schedulerConfiguration = new CronExpression(configuration.CronExpression)
            {
                TimeZone = configuration.TimeZoneId != null
                    ? TimeZoneUtil.FindTimeZoneById(configuration.TimeZoneId, _customResolvers)
                    : TimeZoneInfo.Utc
            };

            // LastScheduledTime continues the series from the previous slot, so the candidate may
            // already lie in the past; the misfire check below handles that case.
            var now = scheduleArgs.LastScheduledTime ?? SystemTime.UtcNow;
            // Quartz returns times strictly after the bound, so one second is subtracted to let a
            // start that sits exactly on a slot count. Example: a start of 10:00:00 with "0 0 * *
            // * ?" searches after 09:59:59 and yields 10:00.
            var lowerBound = schedule.StartTime == null || now >= schedule.StartTime.Value.AddSeconds(-1)
                ? now
                : schedule.StartTime.Value.AddSeconds(-1);

            // Null means the expression has no later fire time, so no task is scheduled.
            var nextScheduledTimeUtc = schedulerConfiguration.GetNextValidTimeAfter(lowerBound);

            if (nextScheduledTimeUtc == null)
            {
                return null;
            }

            var scheduledTimeInfo = new ScheduledTimeInfo
            {
                ScheduleInfo = schedule,
                SchedulerConfig = configuration
            };

            // The loop tries at most limit + 1 candidates; with the default that is 10,001.
            var maxRetryNextFireTime = scheduleArgs.QueueConfig?.MaxRetryNextFireTime ?? 10_000;
            var runsLeft = maxRetryNextFireTime + 1;
            do
            {
                scheduledTimeInfo.NextExecutionTimeUtc = nextScheduledTimeUtc.Value.UtcDateTime;
                var result = await ValidateNextScheduledTimeAsync(scheduledTimeInfo, ct);

                if (result.IsAllowedToRun)
                {
                    break;
                }
                else if (result.NextAllowedTimeUtc == null)
                {
                    // A veto without a later allowed time ends scheduling for this call.
                    return null;
                }

                // Stepping back one second lets the allowed time itself be chosen if it matches
                // the expression.
                nextScheduledTimeUtc = schedulerConfiguration.GetNextValidTimeAfter(result.NextAllowedTimeUtc.Value.AddSeconds(-1));
                if (nextScheduledTimeUtc == null)
                {
                    return null;
                }
            }
            while (--runsLeft > 0);

            // runsLeft reaches zero only when every attempt was vetoed, because an accepted time
            // breaks out with runsLeft of at least 1.
            if (runsLeft == 0)
            {
                _logger.Error($"Cannot reschedule {schedule.Id} after {maxRetryNextFireTime + 1} attempts");
                return null;
            }

            // Zero or no threshold at either level turns misfire handling off.
            var misfireThresholdSeconds = configuration.MisfireTresholdSeconds ?? scheduleArgs.QueueConfig?.MisfireThresholdSeconds ?? 0;
            if (misfireThresholdSeconds > 0)
            {
                // Example: with a threshold of 60s, a slot at 10:00 and now at 10:02, the 2-minute
                // gap exceeds the threshold, so the slot is replaced by the first slot after now.
                var actualDifference = SystemTime.UtcNow - nextScheduledTimeUtc;
                var misfireThreshold = TimeSpan.FromSeconds(misfireThresholdSeconds);

                if (actualDifference > misfireThreshold)
                {
                    var originalNextScheduledTimeUtc = nextScheduledTimeUtc;
                    nextScheduledTimeUtc = schedulerConfiguration.GetNextValidTimeAfter(SystemTime.UtcNow);

                    var misfire = new MisfireInfo(schedule, scheduleArgs.LastScheduledTime, originalNextScheduledTimeUtc?.UtcDateTime, nextScheduledTimeUtc?.UtcDateTime);
                    // Interceptors are notified even when no later time exists, before null is
                    // returned.
                    await HandleMisfiredAsync(misfire, ct);

                    if (nextScheduledTimeUtc == null)
                    {
                        return null;
                    }
                }
            }

            return new ScheduledBackgroundTaskOptions
            {
                ScheduleId = schedule.Id,
                ScheduledTime = nextScheduledTimeUtc.Value.UtcDateTime,
                TenantId = schedule.TenantKey,
                Priority = configuration.Priority,
                RequiresTransaction = configuration.RequiresTransaction,
                Timeout = configuration.Timeout,
                MaxRetries = configuration.MaxRetries
            };
        }

        private async Task HandleMisfiredAsync(MisfireInfo misfireInfo, CancellationToken ct = default)
        {
            // Interceptors are called in order; a failing one is logged and does not stop the
            // others or the scheduling.
            foreach (var schedulerInterceptor in _schedulerInterceptors)
            {
                try
                {
                    await schedulerInterceptor.HandleMisfiredAsync(misfireInfo, ct);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error processing misfire interceptor");
                }
            }
        }

        /// <summary>
        /// Starts by allowing the candidate. Each veto forbids it and moves the allowed time to the
        /// latest proposed, a null verdict counts as approval, and a veto without a time clears it
        /// and skips the remaining interceptors.
        /// </summary>
        private async Task<ScheduledTimeValidationResult> ValidateNextScheduledTimeAsync(ScheduledTimeInfo scheduledTimeInfo, CancellationToken ct = default)
        {
            var result = new ScheduledTimeValidationResult
            {
                IsAllowedToRun = true,
                NextAllowedTimeUtc = scheduledTimeInfo.NextExecutionTimeUtc
            };

            foreach (var schedulerInterceptor in _schedulerInterceptors)
            {
                var itemResult = await schedulerInterceptor.ValidateNextScheduledTimeAsync(scheduledTimeInfo, ct);

                if (itemResult == null || itemResult.IsAllowedToRun)
                    continue;

                result.IsAllowedToRun = false;

                // The allowed time starts at the candidate, so a proposal earlier than the
                // candidate is ignored.
                if (itemResult.NextAllowedTimeUtc != null)
                    result.NextAllowedTimeUtc = (result.NextAllowedTimeUtc < itemResult.NextAllowedTimeUtc) ? itemResult.NextAllowedTimeUtc : result.NextAllowedTimeUtc;
                else
                    result.NextAllowedTimeUtc = null;

                if (result.NextAllowedTimeUtc == null)
                    break;
            }

            return result;
        }
    }
}
