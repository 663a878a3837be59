/*
 * Schedules and manages Quartz jobs for three kinds of work: recurring cron-driven jobs, one-off
 * delayed jobs, and fire-and-forget background jobs. Each kind wraps the job type and arguments
 * into a JobDataMap that QuartzJob executes. Recurring jobs go through
 * BuildAndValidateCronTriggerAsync, which makes sure the named calendar exists, builds the cron
 * trigger and checks its next fire time against the end date before AddJob stores it under the
 * caller's key. Startup is deferred: Start does nothing, and ExplicitStartAsync starts the
 * scheduler only after a probe query against the job store succeeds. Validation failures become
 * localized or bad-request exceptions, while next-occurrence lookups and manual triggering log
 * errors instead of throwing.
 */
using BackgroundJobPriority = Abp.BackgroundJobs.BackgroundJobPriority;
using IBackgroundJobConfiguration = Abp.BackgroundJobs.IBackgroundJobConfiguration;
using IBackgroundJobManager = Abp.BackgroundJobs.IBackgroundJobManager;
using Abp.Dependency;
using Abp.Quartz;
using Abp.Threading;
using Abp.Timing;
using Castle.Core.Logging;
using Quartz;
using Quartz.Impl.Triggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundJobs;
using UiPath.Orchestrator.Core.BackgroundWorkers;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Debugging;
using UiPath.Orchestrator.Scheduling.Extensions;
using UiPath.Orchestrator.Scheduling.Jobs;
using QuartzCalendar = Quartz.ICalendar;
using ICalendar = UiPath.Orchestrator.Core.Scheduling.ICalendar;
using Calendar = UiPath.Orchestrator.Core.Scheduling.Calendar;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Scheduling.Manager
{
    public class QuartzRecurringJobManager : QuartzScheduleJobManager, IRecurringJobManager, IExplicitBackgroundWorker, IBackgroundJobManager
    {
        /// <summary>
        /// Group used for the job and trigger identities created by EnqueueAsync, which keeps those
        /// throwaway entries apart from recurring jobs whose JobKey is built from a name alone and
        /// so lands in Quartz's default group.
        /// </summary>
        private const string BackgroundJobsGroup = "BACKGROUND_JOB";
        /// <summary>
        /// Taken from the configuration and shared by every method, so all jobs, triggers and
        /// calendars here live in the same scheduler and job store.
        /// </summary>
        private readonly IScheduler _scheduler;
        private const int QuartzLowPriority = 3;
        private const int QuartzBelowNormalPriority = 4;
        /// <summary>
        /// Quartz gives triggers priority 5 by default, so Normal maps onto that default; when
        /// triggers are due at the same moment, the higher number fires first.
        /// </summary>
        private const int QuartzNormalPriority = 5;
        private const int QuartzAboveNormalPriority = 6;
        private const int QuartzHighPriority = 7;

        /// <summary>
        /// Read by EnqueueAsync through the indexer, so a priority value not listed here throws
        /// KeyNotFoundException before anything is scheduled.
        /// </summary>
        private readonly Dictionary<BackgroundJobPriority, int> _priorityMap = new Dictionary<BackgroundJobPriority, int>
        {
            { BackgroundJobPriority.Low, QuartzLowPriority },
            { BackgroundJobPriority.BelowNormal, QuartzBelowNormalPriority },
            { BackgroundJobPriority.Normal, QuartzNormalPriority },
            { BackgroundJobPriority.AboveNormal, QuartzAboveNormalPriority },
            { BackgroundJobPriority.High, QuartzHighPriority }
        };

        private readonly ILogger _logger;
        /// <summary>
        /// Used by RunRecurringJobAsync to resolve a QuartzJob that runs a stored job inline,
        /// outside the scheduler.
        /// </summary>
        private readonly IIocResolver _iocResolver;

        public QuartzRecurringJobManager(IUiPathAbpQuartzConfiguration quartzConfiguration, IBackgroundJobConfiguration backgroundJobConfiguration, ILogger logger, IIocResolver iocResolver)
           : base(quartzConfiguration, backgroundJobConfiguration)
        {
            _scheduler = quartzConfiguration.Scheduler;
            _logger = logger;
            _iocResolver = iocResolver;
        }

        /// <summary>
        /// Overriden from main scheduler. We want to be explicit about startup Jobs
        /// </summary>
        public override void Start()
        {
        }

        /// <summary>
        /// If the probe fails, the scheduler stays stopped and the error is only logged, so calling
        /// this again later is the way to retry startup.
        /// </summary>
        public async Task ExplicitStartAsync()
        {
            bool databaseExists = await EnsureDatabaseAsync();
            if(databaseExists)
            {
                base.Start();
            }
        }

        /// <summary>
        /// Any failure inside AddJob, such as an existing job already using this key, comes back as
        /// null and is turned into an UnknownError exception here. Trigger validation errors
        /// propagate unchanged.
        /// </summary>
        public async Task<string> AddRecurringJobAsync<TJob, TArgs>(TArgs args, TriggerArgs triggerArgs, string jobKey) where TJob : IAsyncBackgroundJob<TArgs>
        {
            ITrigger trigger = null;
            // The lambda captures the trigger variable rather than its current value, so trace
            // info reflects the trigger assigned inside the block, or null if building it threw.
            using (UiPathDebugTrace.ScopedTraceDebug("QTZTD", () => GetTraceInfo(trigger)))
            {
                trigger = await BuildAndValidateCronTriggerAsync(triggerArgs);
                string result = await AddJob<TJob, TArgs>(args, trigger, jobKey, true);
                if (result == null)
                {
                    throw new LocalizedException(ErrorCode.UnknownError, "ErrorCreatingQuartzJob");
                }
                return result;
            }
        }

        /// <summary>
        /// A fresh GUID becomes the job key, and the caller receives it back as the result so it
        /// can update or delete the job later.
        /// </summary>
        public Task<string> AddRecurringJobAsync<TJob, TArgs>(TArgs args, TriggerArgs triggerArgs) where TJob : IAsyncBackgroundJob<TArgs> =>
            AddRecurringJobAsync<TJob, TArgs>(args, triggerArgs, Guid.NewGuid().ToString());

        /// <summary>
        /// The job is stored non-durably, so Quartz removes it once its single trigger has fired.
        /// Unlike the recurring path, a null result from AddJob is handed back to the caller
        /// instead of being thrown.
        /// </summary>
        public Task<string> AddDelayedJobAsync<TJob, TArgs>(TArgs args, TimeSpan stopInterval, string description) where TJob : IAsyncBackgroundJob<TArgs> =>
            AddJob<TJob, TArgs>(args, BuildSimpleTrigger(stopInterval, description), Guid.NewGuid().ToString(), durable: false);

        public async Task UpdateRecurringJobAsync<TJob, TArgs>(string jobKey, TArgs args, TriggerArgs triggerArgs) where TJob : IAsyncBackgroundJob<TArgs>
        {
            ITrigger trigger = null;
            using (UiPathDebugTrace.ScopedTraceDebug("QTZTD", () => GetTraceInfo(trigger)))
            {

                // The new trigger is validated before the old job is deleted, so an invalid cron
                // or end date leaves the existing job in place. A missing job is reported as an
                // error rather than created.
                trigger = await BuildAndValidateCronTriggerAsync(triggerArgs);

                // DeleteJob also removes the job's triggers and returns false when no job has this
                // key.
                bool jobToDeleteExists = await _scheduler.DeleteJob(new JobKey(jobKey));
                if (!jobToDeleteExists)
                {
                    throw new LocalizedException(ErrorCode.InternalError, "ErrorUpdatingQuartzJob");
                }

                // The old job is already gone at this point, so if scheduling fails here, no job
                // remains under the key.
                string result = await AddJob<TJob, TArgs>(args, trigger, jobKey, durable: true);
                if (result == null)
                {
                    throw new LocalizedException(ErrorCode.UnknownError, "ErrorUpdatingQuartzJob");
                }
            }
        }

        /// <summary>
        /// A null or empty key is treated as nothing to delete.
        /// </summary>
        public async Task DeleteRecurringJobAsync(string jobKey)
        {
            if (string.IsNullOrEmpty(jobKey))
            {
                return;
            }

            // Not having the job anymore is fine.
            var jobKeyObj = new JobKey(jobKey);
            // The existence check lets a missing job pass silently. The delete is retried once on
            // SchedulerException, and a false result, for example when the job vanished between
            // the check and the delete, raises an error.
            if (await _scheduler.CheckExists(jobKeyObj))
            {
                if (!await DoWithRetryAsync(() => _scheduler.DeleteJob(jobKeyObj)))
                {
                    throw new LocalizedException(ErrorCode.InternalError, "ErrorDeletingQuartzJob");
                }
            }
        }

        /// <summary>
        /// Each key is checked synchronously inside the query, which is deferred and only runs when
        /// ToList materializes it.
        /// </summary>
        public async Task DeleteRecurringJobsAsync(IEnumerable<string> strJobKeys)
        {
            // only delete the jobs that we stored. The others have been manually deleted by someone else.
            var existingKeys =
                from j in strJobKeys
                where AsyncHelper.RunSync(() => _scheduler.CheckExists(new JobKey(j)))
                select new JobKey(j);

            // DeleteJobs reports false when the scheduler does not confirm deleting every job in
            // the list, and that result is surfaced as an InternalError.
            bool success = await _scheduler.DeleteJobs(existingKeys.ToList());
            if (!success)
            {
                throw new LocalizedException(ErrorCode.InternalError, "ErrorDeletingQuartzJob");
            }
        }

        /// <summary>
        /// Creating the calendar is a side effect when the name is not yet registered. Any
        /// exception, such as an invalid cron or a past end date, is logged and turned into null
        /// rather than thrown.
        /// </summary>
        public async Task<DateTime?> GetCronNextOccurrenceAsync(TriggerArgs args)
        {
            try
            {
                QuartzCalendar calendar = await GetOrCreateCalendarAsync(args);

                ITrigger trigger = BuildCronTrigger(args);
                DateTimeOffset? nextOccurrence = GetNextTriggerTime(args, trigger, calendar);
                DateTime? nextOccurrenceDateTime = nextOccurrence?.DateTime;
                // The Quartz result is reduced to a DateTime and passed through Clock.Normalize,
                // so callers get a value in the application's clock convention. Null stays null.
                return nextOccurrenceDateTime.HasValue ? (DateTime?)Clock.Normalize(nextOccurrenceDateTime.Value) : null;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// The fire date is Clock.Now plus the delay; for example, a 30-second delay starts the
        /// trigger 30 seconds from now, and no delay makes it due immediately. The job is built
        /// without StoreDurably, so Quartz discards it after its one trigger fires.
        /// </summary>
        public async Task<string> EnqueueAsync<TJob, TArgs>(TArgs args, BackgroundJobPriority priority = BackgroundJobPriority.Normal, TimeSpan? delay = null) where TJob : Abp.BackgroundJobs.IBackgroundJobBase<TArgs>
        {
            var jobName = typeof(TJob).Name;
            var triggerFireDate = Clock.Now.Add(delay ?? TimeSpan.Zero);
            var description = $"{jobName} scheduled at {triggerFireDate:G}";

            ITrigger trigger = TriggerBuilder.Create()
                .StartAt(triggerFireDate)
                .WithPriority(_priorityMap[priority])
                .WithIdentity(Guid.NewGuid().ToString(), BackgroundJobsGroup)
                .WithDescription(description)
                .Build();

            // Serializes the job type and arguments into the map that QuartzJob reads back when it
            // executes.
            JobDataMap map = QuartzJobDataWrapper.WrapJobData<TJob, TArgs>(args);

            IJobDetail job = JobBuilder.Create<QuartzJob>()
                .WithIdentity(Guid.NewGuid().ToString(), BackgroundJobsGroup)
                .SetJobData(map)
                .Build();

            await _scheduler.ScheduleJob(job, trigger);

            return string.Empty; // Returns an empty string as jobId because, since we're using Quartz, it is not needed anymore.
        }

        /// <summary>
        /// Blocks the calling thread until the asynchronous enqueue finishes.
        /// </summary>
        public string Enqueue<TJob, TArgs>(TArgs args, BackgroundJobPriority priority = BackgroundJobPriority.Normal, TimeSpan? delay = null) where TJob : Abp.BackgroundJobs.IBackgroundJobBase<TArgs> =>
            AsyncHelper.RunSync(() => EnqueueAsync<TJob, TArgs>(args, priority, delay));

        /// <summary>
        /// Fires the stored job immediately, outside its schedule. SchedulerException is only
        /// logged, while other exceptions propagate.
        /// </summary>
        public async Task ExecuteRecurringJobAsync(string jobKey)
        {
            var jobKeyObj = new JobKey(jobKey);

            try
            {
                await _scheduler.TriggerJob(jobKeyObj);
            }
            catch (SchedulerException exception)
            {
                _logger.Error(exception);
            }
        }

        /// <summary>
        /// Runs the job on the current call instead of handing it to the scheduler. The execution
        /// context carries only the JobDetail, so the job sees no trigger or fire-time data.
        /// </summary>
        public async Task RunRecurringJobAsync(string jobKey)
        {
            var jobKeyObj = new JobKey(jobKey);
            IJobDetail jobDetail = await _scheduler.GetJobDetail(jobKeyObj);
            if (jobDetail is null)
            {
                throw new NotFoundException(ErrorCode.NotFoundError, "InvalidData");
            }

            // The disposable wrapper releases the resolved QuartzJob from the container when the
            // using block ends.
            using (var quartzJob = _iocResolver.ResolveAsDisposable<QuartzJob>())
            {
                await quartzJob.Object.Execute(new SyncJobExecutionContext
                {
                    JobDetail = jobDetail
                });
            }
        }

        /// <summary>
        /// With no calendar name, or a name the scheduler does not know, every time counts as
        /// included. Unlike GetOrCreateCalendarAsync, this never creates the calendar.
        /// </summary>
        public async Task<bool> IsTimeIncluded(TriggerArgs triggerArgs, DateTimeOffset datetime)
        {
            if (string.IsNullOrEmpty(triggerArgs.CalendarName))
            {
                return true;
            }

            QuartzCalendar calendar = await _scheduler.GetCalendar(triggerArgs.CalendarName);
            if (calendar == null)
            {
                return true;
            }

            return calendar.IsTimeIncluded(datetime);
        }

        private static ITrigger BuildCronTrigger(TriggerArgs args)
        {
            // EndAt is compared in UTC against Clock.Now, so an end date already in the past is
            // rejected before any cron parsing happens.
            if (args.EndAt.HasValue && args.EndAt.Value.UtcDateTime < Clock.Now)
            {
                throw new BadRequestException(
                    ErrorCode.ScheduleEndDateBeforeStartDate,
                    "ScheduleEndDateBeforeStartDate");
            }

            ITrigger result;
            try
            {
                // The do-nothing misfire instruction means fire times missed while the scheduler
                // was down are skipped, and the trigger waits for its next regular time.
                TriggerBuilder triggerBuilder = TriggerBuilder.Create()
                    .WithCronSchedule(args.CronExpression, b => b
                        .InTimeZone(args.TimeZone)
                        .WithMisfireHandlingInstructionDoNothing())
                    .EndAt(args.EndAt)
                    .WithDescription(args.Description);
                // The calendar is attached by name only, so it must already exist in the
                // scheduler; callers register it first through GetOrCreateCalendarAsync.
                if (!string.IsNullOrEmpty(args.CalendarName))
                {
                    triggerBuilder.ModifiedByCalendar(args.CalendarName);
                }
                result = triggerBuilder.Build();
            }
            catch (FormatException exception)
            {
                // Cron parse errors surface as FormatException and become a bad request whose
                // Details carry the parser's message.
                BadRequestException badRequestException = new BadRequestException(
                    ErrorCode.InvalidCron,
                    "InvalidCron",
                    exception);
                badRequestException.Details = exception.Message;
                throw badRequestException;
            }

            return result;
        }

        /// <summary>
        /// Builds a one-shot trigger with no repeat; for example, an interval of two hours fires it
        /// once, two hours after Clock.Now.
        /// </summary>
        private static ITrigger BuildSimpleTrigger(TimeSpan stopAfterInterval, string description)
        {
            try
            {
                return TriggerBuilder.Create()
                    .StartAt(Clock.Now.Add(stopAfterInterval))
                    .WithDescription(description)
                    .Build();
            }
            catch (FormatException exception)
            {
                var badRequestException = new BadRequestException(
                    ErrorCode.InvalidCron,
                    "InvalidQuartzTrigger",
                    exception);
                badRequestException.Details = exception.Message;
                throw badRequestException;
            }
        }

        private static DateTimeOffset? GetNextTriggerTime(TriggerArgs triggerArgs, ITrigger trigger, QuartzCalendar calendar)
        {
            // ComputeFirstFireTimeUtc is declared on AbstractTrigger, so the trigger has to be
            // cast before the calendar-aware path can use it.
            if (!(trigger is AbstractTrigger quartzTrigger))
            {
                throw new Exception("All Quartz triggers should be inherited from AbstractTrigger");
            }

            DateTimeOffset? nextTriggerTime;
            // ComputeFirstFireTimeUtc is deprecated but if we have calendar name next occurence scheduled date
            // must be computed using ComputeFirstFireTimeUtc method as GetFireTimeAfter method will
            // return one day later date if could not resolve schedule date right away.
            if (!string.IsNullOrEmpty(triggerArgs.CalendarName))
            {
                nextTriggerTime = quartzTrigger.ComputeFirstFireTimeUtc(calendar);
            }
            else
            {
                // Without a calendar, the next fire time after the current UTC instant is enough,
                // since there are no excluded days to skip.
                nextTriggerTime = trigger.GetFireTimeAfter(DateTime.UtcNow);
            }

            // Null means the schedule has no future fire time, for example a cron whose times all
            // fall after its end date.
            DateTime? normalized = nextTriggerTime.HasValue ? Clock.Normalize(nextTriggerTime.Value.DateTime) : (DateTime?)null;
            return normalized.HasValue
                ? (DateTimeOffset?)normalized.Value
                : null;
        }



        /// <summary>
        /// Returns the key name on success and null on any exception, which is logged. This leaves
        /// each caller to decide whether a failure should throw. Durable jobs stay stored even
        /// after they have no remaining triggers.
        /// </summary>
        private async Task<string> AddJob<TJob, TArgs>(TArgs args, ITrigger trigger, string jobKey, bool durable) where TJob : IAsyncBackgroundJob<TArgs>
        {
            try
            {
                JobDataMap map = QuartzJobDataWrapper.WrapJobData<TJob, TArgs>(args);

                IJobDetail jobDetail = JobBuilder.Create<QuartzJob>()
                    .WithIdentity(jobKey)
                    .StoreDurably(durable)
                    .SetJobData(map)
                    .Build();

                await _scheduler.ScheduleJob(jobDetail, trigger);

                return jobDetail.Key.Name;
            }
            catch (Exception e)
            {
                _logger.Error($"Unable to create job with jobKey={jobKey}, durable={durable}", e);
                return null;
            }
        }

        /// <summary>
        /// Make sure the database tables were created
        /// </summary>
        private async Task<bool> EnsureDatabaseAsync()
        {
            bool databaseExists = false;
            try
            {
                // this will throw if database does not exists or DB Connection is broken
                await _scheduler.GetJobGroupNames();
                // Reached only when listing job groups succeeded, which shows the store's tables
                // exist and the connection works.
                databaseExists = true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception);
            }

            return databaseExists;
        }

        private async Task<ITrigger> BuildAndValidateCronTriggerAsync(TriggerArgs triggerArgs)
        {
            try
            {
                QuartzCalendar calendar = await GetOrCreateCalendarAsync(triggerArgs);

                ITrigger trigger = BuildCronTrigger(triggerArgs);
                // The next-occurrence check only matters when an end date is set; without one, the
                // trigger is returned as built.
                if (trigger.EndTimeUtc != null)
                {
                    DateTimeOffset? nextOccurrence = GetNextTriggerTime(triggerArgs, trigger, calendar);
                    // Example: a daily 09:00 cron with EndAt today at 12:00, checked at 10:00,
                    // next fires tomorrow at 09:00, which is after the end. Queue triggers whose
                    // end is still ahead then get a one-shot trigger at the end time, two hours
                    // from now, which carries no calendar; all other triggers are rejected.
                    if (nextOccurrence == null || nextOccurrence > trigger.EndTimeUtc)
                    {
                        DateTime now = Clock.Now;
                        if (triggerArgs is QueueTriggerArgs && trigger.EndTimeUtc.Value > now)
                        {
                            trigger = BuildSimpleTrigger(trigger.EndTimeUtc.Value - now, triggerArgs.Description);
                        }
                        else
                        {
                            throw new BadRequestException(
                           ErrorCode.ScheduleEndDateBeforeStartDate,
                           "ScheduleEndDateBeforeStartDate");
                        }
                    }
                }

                return trigger;
            }
            catch (FormatException exception)
            {
                // Any FormatException escaping the steps above is mapped the same way
                // BuildCronTrigger maps cron errors.
                BadRequestException badRequestException = new BadRequestException(
                    ErrorCode.InvalidCron,
                    "InvalidCron",
                    exception);
                badRequestException.Details = exception.Message;
                throw badRequestException;
            }
        }

        /// <summary>
        /// Returns null when no calendar name is given, which GetNextTriggerTime accepts because it
        /// then ignores the calendar.
        /// </summary>
        private async Task<QuartzCalendar> GetOrCreateCalendarAsync(TriggerArgs triggerArgs)
        {
            if (string.IsNullOrEmpty(triggerArgs.CalendarName))
            {
                return null;
            }

            QuartzCalendar calendar = await _scheduler.GetCalendar(triggerArgs.CalendarName);
            if (calendar == null)
            {
                // A new calendar is described from the trigger's time zone and converted to a
                // holiday calendar before it is registered.
                ICalendar calendarDescription = new Calendar(triggerArgs.TimeZone, null);
                calendar = calendarDescription.ToHolidayCalendar();
                // Registered with replace and update-triggers both set, so it takes effect for any
                // triggers that already reference this name.
                await _scheduler.AddCalendar(triggerArgs.CalendarName, calendar, true, true);
            }

            return calendar;
        }

        /// <summary>
        /// A trigger that was never built gives null trace info, and a trigger with no next fire
        /// time reports DateTime's default value.
        /// </summary>
        private QuartzTraceInfo GetTraceInfo(ITrigger trigger)
        {
            if (trigger == null)
            {
                return null;
            }

            return new QuartzTraceInfo
            {
                CalendarName = trigger.CalendarName,
                NextFireTimeUtc = trigger.GetNextFireTimeUtc().GetValueOrDefault().DateTime
            };
        }

        /// <summary>
        /// With the default retryCount of 1, there are at most two attempts. The first
        /// SchedulerException logs a warning and recurses with 0, the second logs an error and
        /// returns false. Exceptions of any other type propagate.
        /// </summary>
        private async Task<bool> DoWithRetryAsync(Func<Task<bool>> action, int retryCount = 1)
        {
            try
            {
                return await action();
            }
            catch (SchedulerException e)
            {
                if (retryCount > 0)
                {
                    _logger.Warn(action.Method.ToString(), e);
                    return await DoWithRetryAsync(action, --retryCount);
                }
                else
                {
                    _logger.Error(action.Method.ToString(), e);
                }
            }

            return false;
        }
    }
}
