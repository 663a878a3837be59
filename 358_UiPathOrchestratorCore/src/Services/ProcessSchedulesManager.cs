using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// The process schedules: read over their repository; switching a schedule off deletes its job
    /// from the scheduler and saves it disabled.
    /// </summary>
    public class ProcessSchedulesManager : EntityManager<UiProcessSchedule>, Abp.Dependency.ITransientDependency
    {
        private readonly IRecurringJobManager _jobManager;

        public ProcessSchedulesManager(IUiPathRepository<UiProcessSchedule> schedulesRepo, IRecurringJobManager jobManager)
            : base(schedulesRepo)
        {
            _jobManager = jobManager;
        }

        /// <summary>
        /// Only schedules whose state changes touch the scheduler. Switching one on again needs its
        /// start-process job, which the application layer builds (not in the sources), so it is refused.
        /// </summary>
        public async Task SetEnabledAsync(long[] scheduleIds, bool enabled)
        {
            if (scheduleIds == null || scheduleIds.Length == 0)
            {
                return;
            }

            foreach (var scheduleId in scheduleIds)
            {
                var schedule = await GetInstanceAsync(scheduleId, null, false);
                if (schedule.Enabled == enabled)
                {
                    continue;
                }

                if (enabled)
                {
                    throw new NotSupportedException("Enabling a schedule needs the start-process job of the application layer.");
                }

                await _jobManager.DeleteRecurringJobAsync(schedule.ExternalJobKey);
                schedule.Enabled = false;
                await MainRepo.UpdateAsync(schedule);
            }
        }
    }
}
