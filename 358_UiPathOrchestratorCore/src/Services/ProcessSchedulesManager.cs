using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.BackgroundJobs.Process;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;

namespace UiPath.Orchestrator.Core.Services
{
    /// <summary>
    /// The process schedules: read over their repository; switching a schedule on adds its
    /// recurring start of the process to the scheduler (a fresh key is kept), switching it off
    /// deletes that job; either way it is saved.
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
        /// Only schedules whose state changes touch the scheduler.
        /// </summary>
        public async Task SetEnabledAsync(long[] scheduleIds, bool enabled)
        {
            if (scheduleIds == null || scheduleIds.Length == 0)
            {
                return;
            }

            foreach (var scheduleId in scheduleIds)
            {
                var schedule = await GetInstanceAsync(scheduleId, new[] { nameof(UiProcessSchedule.Release), nameof(UiProcessSchedule.ExecutorRobots) }, false);
                if (schedule.Enabled == enabled)
                {
                    continue;
                }

                if (enabled)
                {
                    schedule.ExternalJobKey = await _jobManager.AddRecurringJobAsync<StartProcessJob, StartProcessJobArgs>(
                        CreateStartProcessArgs(schedule),
                        new TriggerArgs
                        {
                            CronExpression = schedule.StartProcessCron,
                            TimeZone = string.IsNullOrEmpty(schedule.TimeZoneId) ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(schedule.TimeZoneId),
                            Description = $"StartProcessJob for release {schedule.Release?.Name}[{schedule.ReleaseId}]",
                        });
                }
                else
                {
                    await _jobManager.DeleteRecurringJobAsync(schedule.ExternalJobKey);
                }

                schedule.Enabled = enabled;
                await MainRepo.UpdateAsync(schedule);
            }
        }

        private static StartProcessJobArgs CreateStartProcessArgs(UiProcessSchedule schedule) => new StartProcessJobArgs
        {
            ScheduleId = schedule.Id,
            ReleaseKey = schedule.Release.Key,
            Source = DataContracts.JobSource.Schedule,
            Strategy = StartProcessArgs.GetStartStrategy(schedule.StartStrategy),
            NoOfRobots = schedule.StartStrategy,
            RobotIds = schedule.ExecutorRobots?.Select(robot => robot.Id).ToList() ?? new List<long>(),
            StopStrategy = schedule.StopStrategy ?? DataContracts.StopStrategy.Kill,
        };
    }
}
