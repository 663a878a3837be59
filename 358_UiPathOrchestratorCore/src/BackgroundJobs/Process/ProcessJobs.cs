// The scheduled start and stop of a process, under the type names that the scheduler's stored job
// data names (the scheduler data migration maps the older type names to these). Part 262's
// recurring job manager runs them; each works in the tenant of the schedule it comes from.
using System;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.BackgroundJobs.Process
{
    /// <summary>
    /// Makes the release's jobs, and when the schedule stops them after an interval, queues their
    /// stop; a schedule that is gone removes its trigger.
    /// </summary>
    public class StartProcessJob : AsyncBackgroundJob<StartProcessJobArgs>, Abp.Dependency.ITransientDependency
    {
        public JobsManager JobsManager { get; set; }

        public IRecurringJobManager RecurringJobManager { get; set; }

        public IRepository<UiProcessSchedule, long> ScheduleRepository { get; set; }

        public override async Task<BackgroundJobAction> ExecuteAsync(StartProcessJobArgs args)
        {
            var tenant = await ResolveTenant(args);
            if (tenant == null)
            {
                return BackgroundJobAction.Delete;
            }

            using var unitOfWork = UnitOfWorkManager.Begin();
            using (UnitOfWorkManager.Current.SetTenantId(tenant.Id))
            {
                var jobs = await JobsManager.CreateJobsAsync(args, tenant.Id);
                if (jobs.Count > 0 && long.TryParse(args.StopInterval, out var stopSeconds) && stopSeconds > 0)
                {
                    await RecurringJobManager.AddDelayedJobAsync<StopProcessJob, StopProcessJobArgs>(
                        new StopProcessJobArgs { ScheduleId = args.ScheduleId, Strategy = Enum.IsDefined(args.StopStrategy) ? args.StopStrategy : StopStrategy.SoftStop },
                        TimeSpan.FromSeconds(stopSeconds),
                        $"StopProcessJob for schedule {args.ScheduleId}");
                }
            }

            await unitOfWork.CompleteAsync();
            return BackgroundJobAction.None;
        }

        protected override Task<int?> ResolveTenantId(StartProcessJobArgs args) => ScheduleTenantIdAsync(UnitOfWorkManager, ScheduleRepository, args.ScheduleId);

        /// <summary>
        /// The tenant of the schedule, whatever the current tenant.
        /// </summary>
        internal static async Task<int?> ScheduleTenantIdAsync(IUnitOfWorkManager unitOfWorkManager, IRepository<UiProcessSchedule, long> schedules, long scheduleId)
        {
            using (unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MustHaveTenant, AbpDataFilters.MayHaveTenant))
            {
                return (await schedules.FirstOrDefaultAsync(s => s.Id == scheduleId))?.TenantId;
            }
        }
    }

    /// <summary>
    /// Ends the unfinished jobs that the schedule started.
    /// </summary>
    public class StopProcessJob : AsyncBackgroundJob<StopProcessJobArgs>, Abp.Dependency.ITransientDependency
    {
        public JobsManager JobsManager { get; set; }

        public IRepository<UiProcessSchedule, long> ScheduleRepository { get; set; }

        public override async Task<BackgroundJobAction> ExecuteAsync(StopProcessJobArgs args)
        {
            var tenant = await ResolveTenant(args);
            if (tenant != null)
            {
                using var unitOfWork = UnitOfWorkManager.Begin();
                using (UnitOfWorkManager.Current.SetTenantId(tenant.Id))
                {
                    await JobsManager.StopScheduledJobsAsync(args.ScheduleId, args.Strategy);
                }

                await unitOfWork.CompleteAsync();
            }

            return BackgroundJobAction.Delete;
        }

        protected override Task<int?> ResolveTenantId(StopProcessJobArgs args) => StartProcessJob.ScheduleTenantIdAsync(UnitOfWorkManager, ScheduleRepository, args.ScheduleId);
    }
}
