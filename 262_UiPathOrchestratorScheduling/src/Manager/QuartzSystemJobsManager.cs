/*
 * Manages Quartz system jobs across a default scheduler and a dedicated system scheduler.
 * SetupSystemJobsAsync holds a named SQL lock while it removes every ORCHESTRATOR_INTERNAL trigger
 * from both schedulers. It then schedules each provisioned job on the scheduler chosen by a
 * setting, wrapping the job type so QuartzJob can resolve and run it. Pause, resume and run-now
 * look jobs up by id in the dedicated scheduler, and the ad-hoc Schedule, Reschedule and
 * Unschedule methods also act on it. The worker lifecycle starts the dedicated scheduler when job
 * execution is enabled and shuts it down on stop.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Quartz;
using Castle.Core.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.BackgroundWorkers;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Extensions;
using UiPath.Orchestrator.Scheduling.Jobs;
using Abp.BackgroundJobs;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Scheduling.Manager
{
    /// <summary>
    /// An implementation of the <see cref="ISystemJobsManager"/> interface
    /// using quartz.net as the underlying scheduling engine.
    /// </summary>
    public class QuartzSystemJobsManager : ExplicitBackgroundWorkerBase, IQuartzScheduleJobManager, ISystemJobsManager, ISingletonDependency
    {
        /// <summary>
        /// Used by ad-hoc scheduling, pause, resume, run-now, start and shutdown. The default
        /// scheduler is touched only when system jobs are set up or cleared.
        /// </summary>
        private readonly IScheduler _dedicatedSystemScheduler;
        private readonly IScheduler _defaultScheduler;
        private readonly IBackgroundJobConfiguration _backgroundJobConfiguration;
        private readonly IIocResolver _iocResolver;
        private readonly ILogger _logger;
        private readonly ISettingsProvider _settingsProvider;

        public QuartzSystemJobsManager(IUiPathAbpQuartzConfiguration quartzConfiguration,
            IBackgroundJobConfiguration backgroundJobConfiguration,
            ISettingsProvider settingsProvider,
            IIocResolver iocResolver,
            ILogger logger = null)
        {
            _defaultScheduler = quartzConfiguration.Scheduler;
            _dedicatedSystemScheduler = quartzConfiguration.SystemScheduler;
            _backgroundJobConfiguration = backgroundJobConfiguration;
            _iocResolver = iocResolver;
            _settingsProvider = settingsProvider;
            // A missing logger falls back to NullLogger, so logging calls never need a null check.
            _logger = logger ?? NullLogger.Instance;
        }

        /// <summary>
        /// Both builders go to the caller's delegates before Build, so identity, data and schedule
        /// come entirely from the caller. The pair is stored in the dedicated scheduler.
        /// </summary>
        public async Task ScheduleAsync<TJob>(Action<JobBuilder> configureJob, Action<TriggerBuilder> configureTrigger) where TJob : IJob
        {
            var jobBuilder = JobBuilder.Create<TJob>();
            configureJob(jobBuilder);
            var job = jobBuilder.Build();

            var triggerBuilder = TriggerBuilder.Create();
            configureTrigger(triggerBuilder);
            var trigger = triggerBuilder.Build();
            await _dedicatedSystemScheduler.ScheduleJob(job, trigger);
        }

        public async Task RescheduleAsync(TriggerKey triggerKey, Action<TriggerBuilder> configureTrigger)
        {
            var builder = TriggerBuilder.Create();
            configureTrigger(builder);
            var trigger = builder.Build();
            // RescheduleJob removes the trigger stored under triggerKey and stores the new trigger
            // for the same job.
            await _dedicatedSystemScheduler.RescheduleJob(triggerKey, trigger);
        }

        public async Task UnscheduleAsync(TriggerKey triggerKey)
        {
            await _dedicatedSystemScheduler.UnscheduleJob(triggerKey);
        }

        public override async Task ExplicitStartAsync()
        {
            await base.ExplicitStartAsync();

            // When job execution is disabled the dedicated scheduler is not started here, and
            // WaitToStop then skips shutting it down.
            if(_backgroundJobConfiguration.IsJobExecutionEnabled)
            {
                // Lifecycle of the BackgroundWorker is managed by ASP.NET core's IHostedService interface
                // If the webserver stops querying for hosted services, it will call StopAsync and wait for it to be done
                // Task.Run is necessary to allow the ASP.Net host to finish starting, otherwise everything will respond with 503s
                Task.Run(() => _dedicatedSystemScheduler.Start());
            }
        }

        public override void WaitToStop()
        {
            // As per https://www.quartz-scheduler.net/documentation/best-practices.html#shutting-down
            // shutting down the scheduler requires the use of a blocking method - Shutdown(true) which can throw
            if (_dedicatedSystemScheduler.IsStarted)
            {
                try
                {
                    // Passing true makes Quartz wait for executing jobs to complete before
                    // returning.
                    _dedicatedSystemScheduler.Shutdown(true).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    // A failed shutdown is only logged, so base.WaitToStop still runs.
                    Logger.Warn(ex.ToString(), ex);
                }
            }

            base.WaitToStop();
        }

        public async Task ClearSystemJobsAsync()
        {
            // Takes the same named lock as SetupSystemJobsAsync, so clearing and setting up do not
            // interleave between holders of that lock.
            using (CreateLock(_settingsProvider))
            {
                await DeleteExistingSystemJobsAsync(_defaultScheduler);
                await DeleteExistingSystemJobsAsync(_dedicatedSystemScheduler);
            }
        }

        public async Task SetupSystemJobsAsync(ISystemJobDescriptor[] provisionedJobs)
        {
            using (CreateLock(_settingsProvider))
            {
                // Defaults to true, so without this setting the jobs go to the dedicated
                // scheduler.
                var useDedicatedScheduler = _settingsProvider.GetBool("SystemJobs.UseDedicatedScheduler", true);
                var systemScheduler = useDedicatedScheduler ? _dedicatedSystemScheduler : _defaultScheduler;

                // Delete any existing system jobs first
                await DeleteExistingSystemJobsAsync(_defaultScheduler);
                // Clearing both schedulers, not just the target, also removes jobs left in the
                // other scheduler after the setting was switched.
                await DeleteExistingSystemJobsAsync(_dedicatedSystemScheduler);

                foreach (var jobToAdd in provisionedJobs)
                {
                    try
                    {
                        // Null entries are skipped. Any other failure for a job, such as a
                        // malformed cron expression throwing while the trigger is built, is logged
                        // and the loop moves on to the next job.
                        if (jobToAdd == null)
                        {
                            continue;
                        }

                        // Add the new job to the Scheduler
                        JobDataMap jobData = QuartzJobDataWrapper.WrapJobType(jobToAdd.JobType, new BaseSystemJobArgs());

                        // The wrapped data names the job type with a fresh BaseSystemJobArgs,
                        // which QuartzJob.Execute unwraps to call that type's
                        // ExecuteAsync(BaseSystemJobArgs). The job is not durable, so Quartz
                        // deletes it once no trigger is left.
                        IJobDetail job = JobBuilder.Create<QuartzJob>()
                            .WithIdentity(jobToAdd.Id, "ORCHESTRATOR_INTERNAL")
                            .StoreDurably(false)
                            .SetJobData(jobData)
                            .Build();

                        // Trigger and job share the id and group. This lets Pause, Resume and Run
                        // find the job by id, and lets DeleteExistingSystemJobsAsync find the
                        // trigger by group. The description is what gets logged when a system
                        // trigger misfires.
                        ITrigger trigger = TriggerBuilder.Create()
                            .WithCronSchedule(jobToAdd.CronTrigger)
                            .WithStartDelay(jobToAdd.StartDelay)
                            .WithDescription(jobToAdd.JobType.Name)
                            .WithIdentity(jobToAdd.Id, "ORCHESTRATOR_INTERNAL")
                            .Build();

                        // With a start delay, the first fire is the first cron time at or after
                        // Clock.Now plus the delay.
                        await systemScheduler.ScheduleJob(job, trigger);
                    }
                    catch (Exception e)
                    {
                        _logger.InfoFormat(Resource.CantCreateJob, jobToAdd?.Id);
                        _logger.Error(e.ToString());
                    }
                }
            }
        }

        public async Task PauseSystemJobAsync(string systemJobId)
        {
            JobKey jobKey = new JobKey(systemJobId, "ORCHESTRATOR_INTERNAL");
            // Only the dedicated scheduler is searched, and a missing job becomes a
            // NotFoundException with GenericInvalidData.
            IJobDetail jobDetail = await _dedicatedSystemScheduler.GetJobDetail(jobKey);
            if (jobDetail == null)
            {
                throw new Core.Exceptions.NotFoundException(
                    Resources.Enums.ErrorCode.GenericInvalidData,
                    (Core.Exceptions.LocalizableMessage)"InvalidData"
                );
            }

            // PauseJob pauses every trigger of the job, so the job stays scheduled but does not
            // fire until ResumeSystemJobAsync.
            await _dedicatedSystemScheduler.PauseJob(jobKey);

            _logger.Debug($"Quartz system job {systemJobId} suspended");
        }

        public async Task ResumeSystemJobAsync(string systemJobId)
        {
            JobKey jobKey = new JobKey(systemJobId, "ORCHESTRATOR_INTERNAL");
            IJobDetail jobDetail = await _dedicatedSystemScheduler.GetJobDetail(jobKey);
            if (jobDetail == null)
            {
                throw new Core.Exceptions.NotFoundException(
                    Resources.Enums.ErrorCode.GenericInvalidData,
                    (Core.Exceptions.LocalizableMessage)"InvalidData"
                );
            }

            await _dedicatedSystemScheduler.ResumeJob(jobKey);

            _logger.Debug($"Quartz system job {systemJobId} resumed");
        }

        public async Task RunSystemJobAsync(string systemJobId)
        {
            JobKey jobKey = new JobKey(systemJobId, "ORCHESTRATOR_INTERNAL");
            IJobDetail jobDetail = await _dedicatedSystemScheduler.GetJobDetail(jobKey);
            if (jobDetail == null)
            {
                throw new Core.Exceptions.NotFoundException(
                    Resources.Enums.ErrorCode.GenericInvalidData,
                    (Core.Exceptions.LocalizableMessage)"InvalidData"
                );
            }

            // Runs the job once, immediately, outside the scheduler. A container-resolved
            // QuartzJob gets a SyncJobExecutionContext that holds only the stored JobDetail, from
            // which Execute reads the wrapped type and argument. The scheduler's no-concurrency
            // rule does not govern this call. Execute catches job errors itself, so the debug line
            // below is written even when the job failed.
            using (var job = _iocResolver.ResolveAsDisposable<QuartzJob>())
            {
                await job.Object.Execute(new SyncJobExecutionContext()
                {
                    JobDetail = jobDetail
                });
            }

            _logger.Debug($"Quartz system job {systemJobId} executed");
        }

        /// <summary>
        /// Unschedules every trigger in the ORCHESTRATOR_INTERNAL group one by one. Per-trigger
        /// failures are handled in SafeDeleteTriggerAsync, and a failure to list the keys is
        /// logged, so setup and clearing carry on either way.
        /// </summary>
        private async Task DeleteExistingSystemJobsAsync(IScheduler scheduler)
        {
            try
            {
                var existingTriggerKeys = await scheduler.GetTriggerKeys(Quartz.Impl.Matchers.GroupMatcher<TriggerKey>.GroupEquals("ORCHESTRATOR_INTERNAL"));
                foreach (var existingKey in existingTriggerKeys)
                {
                    await SafeDeleteTriggerAsync(scheduler, existingKey);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Could not obtain the list of system background jobs", e);
            }
        }

        /// <summary>
        /// Unschedules the given trigger, logging failures instead of throwing them.
        /// </summary>
        /// <param name="scheduler">Scheduler that contains the trigger that will be deleted.</param>
        /// <param name="existingTriggerKey">Trigger key for the trigger that will be -- logically -- deleted.</param>
        /// <returns>False if something is wrong with the trigger. True otherwise.</returns>
        private async Task<bool> SafeDeleteTriggerAsync(IScheduler scheduler, TriggerKey existingTriggerKey)
        {
            bool ret = true;
            try
            {
                // UnscheduleJob returns false when no trigger has that key, for example when it
                // was already removed.
                if (!await scheduler.UnscheduleJob(existingTriggerKey))
                {
                    _logger.DebugFormat(Resource.CantDeleteJob, existingTriggerKey.Name);
                    ret = false;
                }
            }
            catch (Exception e)
            {
                _logger.Error($"{e}");
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Creates a new lock instance using the <see cref="Core.Helpers.SqlLock"/> implementation, provided the connection string
        /// and timeout based on the <see cref="ISettingsProvider"/>
        /// </summary>
        /// <param name="settingsProvider">Settings provider used to create the lock instance</param>
        private SqlLock CreateLock(ISettingsProvider settingsProvider)
        {
            // The lock name is fixed, while the Default connection string and the timeout come
            // from the settings provider. Every caller of CreateLock therefore contends for the
            // same lock.
            return new SqlLock("UiPath.Orchestrator.SystemJobs", settingsProvider.GetConnectionString("Default"),
                settingsProvider.SqlLockTimeoutMilliseconds());
        }
    }
}
