// Stand-in for the application framework's Quartz integration (see the project file): written from
// the orchestrator scheduler's calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Dependency;
using Abp.Quartz.Configuration;
using Abp.Threading;
using Abp.Threading.BackgroundWorkers;
using Castle.Core.Logging;
using Quartz;
using Quartz.Spi;

namespace Abp.Quartz.Configuration
{
    /// <summary>The scheduler that background jobs run on.</summary>
    public interface IAbpQuartzConfiguration
    {
        IScheduler Scheduler { get; }
    }
}

namespace Abp.Quartz
{
    /// <summary>Schedules, reschedules and unschedules Quartz jobs.</summary>
    public interface IQuartzScheduleJobManager : IBackgroundWorker
    {
        Task ScheduleAsync<TJob>(Action<JobBuilder> configureJob, Action<TriggerBuilder> configureTrigger) where TJob : IJob;

        Task RescheduleAsync(TriggerKey triggerKey, Action<TriggerBuilder> configureTrigger);

        Task UnscheduleAsync(TriggerKey triggerKey);
    }

    /// <summary>
    /// A background worker over the configured scheduler: it starts the scheduler when job execution
    /// is enabled and shuts it down (waiting for running jobs) when stopped.
    /// </summary>
    public class QuartzScheduleJobManager : BackgroundWorkerBase, IQuartzScheduleJobManager
    {
        private readonly IBackgroundJobConfiguration _backgroundJobConfiguration;

        public QuartzScheduleJobManager(IAbpQuartzConfiguration quartzConfiguration, IBackgroundJobConfiguration backgroundJobConfiguration)
        {
            Scheduler = quartzConfiguration.Scheduler;
            _backgroundJobConfiguration = backgroundJobConfiguration;
        }

        protected IScheduler Scheduler { get; }

        public override void Start()
        {
            base.Start();
            if (_backgroundJobConfiguration.IsJobExecutionEnabled)
            {
                AsyncHelper.RunSync(() => Scheduler.Start());
            }
        }

        public override void WaitToStop()
        {
            if (Scheduler.IsStarted)
            {
                AsyncHelper.RunSync(() => Scheduler.Shutdown(true));
            }
            base.WaitToStop();
        }

        public async Task ScheduleAsync<TJob>(Action<JobBuilder> configureJob, Action<TriggerBuilder> configureTrigger) where TJob : IJob
        {
            var jobBuilder = JobBuilder.Create<TJob>();
            configureJob(jobBuilder);
            var triggerBuilder = TriggerBuilder.Create();
            configureTrigger(triggerBuilder);
            await Scheduler.ScheduleJob(jobBuilder.Build(), triggerBuilder.Build());
        }

        public async Task RescheduleAsync(TriggerKey triggerKey, Action<TriggerBuilder> configureTrigger)
        {
            var triggerBuilder = TriggerBuilder.Create();
            configureTrigger(triggerBuilder);
            await Scheduler.RescheduleJob(triggerKey, triggerBuilder.Build());
        }

        public async Task UnscheduleAsync(TriggerKey triggerKey)
        {
            await Scheduler.UnscheduleJob(triggerKey);
        }

        /// <summary>Deletes the job whose key name is the given id (default group).</summary>
        public Task<bool> DeleteAsync(string jobId) => Scheduler.DeleteJob(new JobKey(jobId));

        public bool Delete(string jobId) => AsyncHelper.RunSync(() => DeleteAsync(jobId));
    }

    /// <summary>Base of the jobs that Quartz runs, with a property-injected logger.</summary>
    public abstract class JobBase : IJob
    {
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public abstract Task Execute(IJobExecutionContext context);
    }

    /// <summary>Builds each job from the container and releases it after its run.</summary>
    public class AbpQuartzJobFactory : IJobFactory
    {
        private readonly IIocResolver _iocResolver;

        public AbpQuartzJobFactory(IIocResolver iocResolver)
        {
            _iocResolver = iocResolver;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler) => (IJob)_iocResolver.Resolve(bundle.JobDetail.JobType);

        public void ReturnJob(IJob job) => _iocResolver.Release(job);
    }

    /// <summary>Logs the start, veto and end of each job run; a failed run is logged as an error.</summary>
    public class AbpQuartzJobListener : IJobListener
    {
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public string Name => "AbpJobListener";

        public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            Logger.Debug($"Job {context.JobDetail.JobType.Name} is about to run.");
            return Task.CompletedTask;
        }

        public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default)
        {
            Logger.Info($"Job {context.JobDetail.JobType.Name} was vetoed.");
            return Task.CompletedTask;
        }

        public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
        {
            if (jobException == null)
            {
                Logger.Debug($"Job {context.JobDetail.JobType.Name} ran.");
            }
            else
            {
                Logger.Error($"Job {context.JobDetail.JobType.Name} failed.", jobException);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Abp.Quartz
{
    /// <summary>
    /// The job data stored for a background job: the job's type (assembly qualified) under
    /// "AbpJobType" and its arguments under "AbpJobArgs" (the keys that the stored job data and its
    /// data migration use).
    /// </summary>
    public static class QuartzJobDataWrapper
    {
        public const string JobTypeKey = "AbpJobType";
        public const string JobArgsKey = "AbpJobArgs";

        public static JobDataMap WrapJobData<TJob, TArgs>(TArgs args) => WrapJobType(typeof(TJob), args);

        public static JobDataMap WrapJobType(Type jobType, object args)
        {
            var map = new JobDataMap();
            map.Put(JobTypeKey, jobType.AssemblyQualifiedName);
            map.Put(JobArgsKey, args);
            return map;
        }

        /// <summary>Throws when the stored type is missing or no longer loads.</summary>
        public static void UnwrapJobData(JobDataMap jobDataMap, out Type jobType, out object jobArgs)
        {
            var typeName = jobDataMap.GetString(JobTypeKey)
                ?? throw new InvalidOperationException($"The job data has no {JobTypeKey}.");
            jobType = Type.GetType(typeName, throwOnError: true);
            jobArgs = jobDataMap.ContainsKey(JobArgsKey) ? jobDataMap[JobArgsKey] : null;
        }
    }
}
