/*
 * Background jobs that start a release's jobs and can schedule a later stop for them.
 * StartProcessJob.Execute opens a unit of work and looks up the release by key to set the tenant,
 * then blocks on ExecuteAsync. ExecuteAsync batch-creates the jobs and, if StopInterval parses to
 * a nonzero number of seconds, enqueues a delayed StopProcessJob that carries the returned
 * execution key. StopProcessJob stops every job of that execution inside its own unit of work.
 * Both Execute methods log any exception and swallow it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Uow;
using UiPath.Core.BackgroundJobs.Interfaces;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces;
using UiPath.Core.Resources;
using UiPath.Core.Services;

namespace UiPath.Core.BackgroundJobs
{
    [Serializable]
    public class StartProcessArgs
    {
        public Guid ReleaseKey { get; set; }
        public string StopInterval { get; set; }
        public StartStrategy Strategy { get; set; }
        public IEnumerable<long> RobotIds { get; set; }
        public int NoOfRobots { get; set; }
        public JobSource Source { get; set; }
        public StopStrategy StopStrategy { get; set; }

        public string GetJobType()
        {
            // Only JobSource.Schedule gives "scheduled"; every other source is logged as "manual".
            return Source == JobSource.Schedule ? "scheduled" : "manual";
        }
    }

    [Serializable]
    public class StopProcessArgs
    {
        public Guid ExecutionKey { get; set; }
        public Guid JobKey { get; set; }
        public StopStrategy Strategy { get; set; }
    }

    public class StartProcessJob : BackgroundJob<StartProcessArgs>, ITransientDependency, IJobAsync<StartProcessArgs>
    {
        public IRecurringJobManager RecurringJobManager { get; set; }
        public JobsManager JobsManager { get; set; }
        public ReleasesManager ReleasesManager { get; set; }

        public override void Execute(StartProcessArgs args)
        {
            try
            {
                using (var uow = UnitOfWorkManager.Begin())
                {
                    // The release is looked up before the tenant is set. If no release matches,
                    // reading TenantId throws, and the catch below logs it as a job creation
                    // failure.
                    var release = ReleasesManager.GetInstance(x => x.Key == args.ReleaseKey);

                    UnitOfWorkManager.Current.SetTenantId(release.TenantId);

                    // Wait blocks until the async work ends and wraps any failure in an
                    // AggregateException, which the catch below logs.
                    ExecuteAsync(args).Wait();

                    // The unit of work is completed only if ExecuteAsync finished without
                    // throwing; otherwise disposing it discards the work.
                    uow.Complete();
                }
            }
            catch(Exception ex)
            {
                Logger.Error(string.Format(LogTmpl.JobCreationFailed, args.GetJobType(), args.ReleaseKey));
                Logger.Error(ex.ToString());
            }
        }

        public async Task ExecuteAsync(StartProcessArgs args)
        {
            var jobType = args.GetJobType();

            Logger.DebugFormat(LogTmpl.CreatingJobs, jobType, args.ReleaseKey);

            Guid executionKey = await JobsManager.BatchCreateJobsAsync(args);

            // An empty key means no jobs were created, so no stop job is scheduled either.
            if (executionKey == Guid.Empty)
            {
                Logger.Error(string.Format(LogTmpl.JobCreationFailed, args.GetJobType(), args.ReleaseKey));
                return;
            }

            Logger.DebugFormat(LogTmpl.JobCreated, jobType, args.ReleaseKey, executionKey);

            if (!string.IsNullOrEmpty(args.StopInterval))
            {
                long stopInterval = 0;
                // A failed parse leaves 0, so "abc" and "0" both skip the stop. "3600" gives a
                // stop one hour after creation.
                long.TryParse(args.StopInterval, out stopInterval);

                if (stopInterval != 0)
                {
                    var interval = TimeSpan.FromSeconds(stopInterval);

                    // A StopStrategy value outside the defined enum members falls back to
                    // SoftStop.
                    var strategy = Enum.IsDefined(typeof(StopStrategy), args.StopStrategy) ? args.StopStrategy : StopStrategy.SoftStop;

                    var stopArgs = new StopProcessArgs
                    {
                        ExecutionKey = executionKey,
                        Strategy = strategy
                    };

                    var release = ReleasesManager.GetInstance(r => r.Key == args.ReleaseKey);

                    // The release may be null here, and the null-conditional reads then give the
                    // name "StopProcessJob for process []".
                    var jobName = $"StopProcessJob for process {release?.Name}[{release?.Id}]";

                    // Only ExecutionKey and Strategy are set, so the stop job acts on the whole
                    // execution and not on one JobKey.
                    await RecurringJobManager.AddDelayedJobAsync<StopProcessJob, StopProcessArgs>(stopArgs, interval, jobName);
                }
            }
        }
    }

    public class StopProcessJob : BackgroundJob<StopProcessArgs>, ITransientDependency, IJobAsync<StopProcessArgs>
    {
        public JobsManager JobsManager { get; set; }

        public override void Execute(StopProcessArgs args)
        {
            try
            {
                using (var uow = UnitOfWorkManager.Begin())
                {
                    ExecuteAsync(args).Wait();

                    uow.Complete();
                }
            }
            catch (Exception ex)
            {
                // Failures of the stop are only logged; nothing retries them.
                Logger.Error(ex.ToString());
            }
        }

        public async Task ExecuteAsync(StopProcessArgs args)
        {
            await JobsManager.BatchStopJobs(args.ExecutionKey, args.Strategy);
        }
    }
}
