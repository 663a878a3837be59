using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.BackgroundJobs.Process;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// The jobs of the processes: a start makes pending jobs of a release (one per given robot,
    /// one per robot of the release's environment, else the asked number, which the robots take as
    /// they come); a stop ends the unfinished jobs that a schedule started.
    /// </summary>
    public class JobsManager : EntityManager<UiJob>, ITransientDependency
    {
        private readonly IUiPathRepository<UiRelease> _releasesRepo;

        public JobsManager(IUiPathRepository<UiJob> jobsRepo, IUiPathRepository<UiRelease> releasesRepo)
            : base(jobsRepo)
        {
            _releasesRepo = releasesRepo;
        }

        /// <summary>
        /// The jobs made; none when the release is gone.
        /// </summary>
        public async Task<IReadOnlyList<UiJob>> CreateJobsAsync(StartProcessJobArgs args, int tenantId)
        {
            var release = await Extensions.Queryable.AsyncQueryableExtensions.FirstOrDefaultAsync(
                _releasesRepo.GetQuery(new[] { "Environment.Robots" }).Where(r => r.Key == args.ReleaseKey));
            if (release == null)
            {
                Logger.Warn($"The release {args.ReleaseKey} of the process start is gone; no job was made.");
                return Array.Empty<UiJob>();
            }

            var robotIds = args.Strategy switch
            {
                StartStrategy.Specific => (args.RobotIds ?? Enumerable.Empty<long>()).Select(id => (long?)id),
                StartStrategy.All => (release.Environment?.Robots ?? new List<Model.Robot.UiRobot>()).Select(robot => (long?)robot.Id),
                _ => Enumerable.Repeat<long?>(null, Math.Max(args.NoOfRobots, 1)),
            };

            var jobs = new List<UiJob>();
            foreach (var robotId in robotIds)
            {
                jobs.Add(await CreateAsync(new UiJob
                {
                    TenantId = tenantId,
                    ReleaseId = release.Id,
                    RobotId = robotId,
                    OrganizationUnitId = release.OrganizationUnitId,
                    State = JobState.Pending,
                    StartingScheduleId = args.ScheduleId == 0 ? null : args.ScheduleId,
                }));
            }

            return jobs;
        }

        /// <summary>
        /// A pending job is stopped at once; a running one is asked to stop, or killed.
        /// </summary>
        public async Task StopScheduledJobsAsync(long scheduleId, StopStrategy strategy)
        {
            var jobs = await MainRepo.GetAllListAsync(j => j.StartingScheduleId == scheduleId && (j.State == JobState.Pending || j.State == JobState.Running));
            foreach (var job in jobs)
            {
                job.State = job.State == JobState.Pending ? JobState.Stopped : strategy == StopStrategy.Kill ? JobState.Terminating : JobState.Stopping;
                job.StopStrategy = strategy;
                await MainRepo.UpdateAsync(job);
            }
        }
    }
}
