/*
 * Computes the next run of a cron schedule as ScheduledBackgroundTaskOptions, or null when there
 * is none. The search starts from the last scheduled time or now, clamped to the schedule start,
 * and the cron expression is evaluated in the configured time zone. Each injected interceptor may
 * veto a candidate and push it later, and the search repeats up to a bounded count. A candidate
 * older than the misfire threshold is replaced by the next occurrence after now, and interceptors
 * are notified of the misfire.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Abstractions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.Scheduler.Core.Schedulers.Cron;

namespace UiPath.Scheduler.Core.Schedulers
{
    /// <inheritdoc />
    [ScheduleType(CronScheduleOptions.SchedulerWellKnownName)]
    public class CronScheduler : IScheduler<CronScheduleConfig>
    {
        protected static readonly ILogger _logger = LogManager.GetLogger(typeof(CronScheduler).FullName);

        private readonly IEnumerable<ISchedulerInterceptor> _schedulerInterceptors;
        private readonly IEnumerable<ITimeZoneResolver> _customResolvers;

        public CronScheduler(
            IEnumerable<ISchedulerInterceptor> schedulerInterceptors = null,
            IEnumerable<ITimeZoneResolver> customResolvers = null)
        {
            _schedulerInterceptors = schedulerInterceptors ?? Enumerable.Empty<ISchedulerInterceptor>();
            _customResolvers = customResolvers;
        }

        public async Task<ScheduledBackgroundTaskOptions> GetNextExecutionOptionsAsync(IScheduleInfo schedule, CronScheduleConfig configuration, ScheduleArgs scheduleArgs)
        {
            // A null configuration also throws here, reported under the CronExpression parameter
            // name.
            if (configuration?.CronExpression == null)
                throw new ArgumentNullException(nameof(configuration.CronExpression));

            // Computing the next scheduled cron time
            // Starting with UTC time now, look for next available in the configured time zone, then come back in UTC.
            var expr = new CronExpression(configuration.CronExpression)
            {
                TimeZone = configuration.TimeZoneId != null
                 ? TimeZoneUtil.FindTimeZoneById(configuration.TimeZoneId, _customResolvers)
                 : TimeZoneInfo.Utc
            };

            var fromTimeUtc = scheduleArgs.LastScheduledTime ?? SystemTime.UtcNow;
            // A search point before StartTime moves to one second before it, so a fire time
            // exactly at StartTime still follows it; e.g. StartTime 08:00:00 and now 07:00 search
            // from 07:59:59.
            var actualLastTimeUtc = schedule.StartTime.HasValue && fromTimeUtc < schedule.StartTime.Value.AddSeconds(-1)
                ? schedule.StartTime.Value.AddSeconds(-1)
                : fromTimeUtc;

            var nextScheduledTimeUtc = expr.GetNextValidTimeAfter(new DateTimeOffset(actualLastTimeUtc));

            // Null means the expression has no occurrence after the search point.
            if (nextScheduledTimeUtc == null)
                return null;

            var scheduledTimeInfo = new ScheduledTimeInfo
            {
                ScheduleInfo = schedule,
                SchedulerConfig = configuration,
            };

            // The default of 10000 allows up to 10001 validations, because runsLeft starts one
            // higher.
            int maxRetryNextFireTime = scheduleArgs.QueueConfig?.MaxRetryNextFireTime ?? 10000;
            int runsLeft = maxRetryNextFireTime + 1;

            ScheduledTimeValidationResult validationResult;
            do
            {
                scheduledTimeInfo.NextExecutionTimeUtc = nextScheduledTimeUtc.Value.UtcDateTime;
                validationResult = await ValidateNextScheduledTimeAsync(scheduledTimeInfo);
                if (validationResult.IsAllowedToRun)
                {
                    break;
                }

                // A veto that gives no allowed time means the schedule cannot run.
                if (validationResult.NextAllowedTimeUtc == null)
                {
                    return null;
                }

                // Starting at the next allowed time, look for next available in the configured time zone, then come back in UTC.
                nextScheduledTimeUtc = expr.GetNextValidTimeAfter(new DateTimeOffset(validationResult.NextAllowedTimeUtc.Value.AddSeconds(-1)));

                if (nextScheduledTimeUtc == null)
                {
                    return null;
                }
            } while (--runsLeft > 0);

            // This is reached only when every pass was vetoed, because a break leaves runsLeft at
            // 1 or more.
            if (runsLeft == 0)
            {
                _logger.Error($"Cannot reschedule {schedule.Id} after {maxRetryNextFireTime + 1} attempts");
                return null; // Maximum reset iteration exceeded
            }

            // The schedule's own threshold takes precedence over the queue's, and a value of 0 or
            // less turns misfire handling off.
            int misfireThresholdSeconds = configuration.MisfireTresholdSeconds ?? scheduleArgs.QueueConfig?.MisfireThresholdSeconds ?? 0;
            if (misfireThresholdSeconds > 0)
            {
                TimeSpan? missedDelay = SystemTime.UtcNow - nextScheduledTimeUtc;

                // E.g. with a 60-second threshold, a candidate 300 seconds in the past misfires,
                // while one 30 seconds in the past is returned unchanged.
                if (missedDelay > TimeSpan.FromSeconds(misfireThresholdSeconds))
                {
                    var actualTime = nextScheduledTimeUtc;
                    // This may be null when the expression has no later occurrence, in which
                    // case nothing is scheduled.
                    nextScheduledTimeUtc = expr.GetNextValidTimeAfter(SystemTime.UtcNow);

                    // Interceptors are notified even when there is no later occurrence.
                    await HandleMisfiredAsync(new MisfireInfo(
                        schedule,
                        scheduleArgs.LastScheduledTime,
                        actualTime?.UtcDateTime,
                        nextScheduledTimeUtc?.UtcDateTime));

                    if (nextScheduledTimeUtc == null)
                        return null;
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

        private async Task HandleMisfiredAsync(MisfireInfo misfireInfo)
        {
            // A failing interceptor is logged and skipped, so the remaining interceptors still run
            // and scheduling continues.
            foreach (var interceptor in _schedulerInterceptors)
            {
                try
                {
                    await interceptor.HandleMisfiredAsync(misfireInfo);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error processing misfire interceptor");
                }
            }
        }

        private async Task<ScheduledTimeValidationResult> ValidateNextScheduledTimeAsync(ScheduledTimeInfo scheduledTimeInfo)
        {
            // Starting at the candidate time means a veto's proposed time can only move the result
            // later.
            var result = new ScheduledTimeValidationResult
            {
                IsAllowedToRun = true,
                NextAllowedTimeUtc = scheduledTimeInfo.NextExecutionTimeUtc
            };

            foreach (var interceptor in _schedulerInterceptors)
            {
                // Interceptors run in sequence, and exceptions from them are not caught here.
                var interceptorResult = await interceptor.ValidateNextScheduledTimeAsync(scheduledTimeInfo);
                // Null results and approvals leave the combined result unchanged.
                if (interceptorResult != null && !interceptorResult.IsAllowedToRun)
                {
                    result.IsAllowedToRun = false;

                    if (interceptorResult.NextAllowedTimeUtc != null)
                    {
                        // Keeps the latest time any vetoing interceptor allows, in any order; e.g.
                        // a 10:00 candidate with vetoes proposing 10:30 and 11:00 yields 11:00.
                        result.NextAllowedTimeUtc = result.NextAllowedTimeUtc.Value < interceptorResult.NextAllowedTimeUtc.Value
                            ? interceptorResult.NextAllowedTimeUtc
                            : result.NextAllowedTimeUtc;
                    }
                    else
                    {
                        // A veto without a time ends the check, and later interceptors are not
                        // consulted.
                        result.NextAllowedTimeUtc = null;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
