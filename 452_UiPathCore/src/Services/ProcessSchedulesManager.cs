/*
 * Keeps process schedules stored through the base entity manager in step with recurring
 * StartProcessJob entries in the job manager, linking each row to its job through ExternalJobKey.
 * Creating, enabling, updating, disabling and deleting a schedule each add, change or remove its
 * recurring job alongside the database change. Job arguments and a description are built from the
 * schedule together with its release, which is loaded by ReleaseId. Time zone changes and robot
 * deletion are also handled here for all stored schedules.
 */
using Abp.Domain.Repositories;
using Abp.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.BackgroundJobs;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Resources;

namespace UiPath.Core.Services
{
    public class ProcessSchedulesManager : EntityManager<UiProcessSchedule>, Abp.Dependency.ITransientDependency
    {
        private IReleasesRepository _releasesRepo;
        private IRecurringJobManager _jobManager;

        public ProcessSchedulesManager(IUiPathRepository<UiProcessSchedule> schedulesRepo,
            IReleasesRepository releasesRepo,
            IRecurringJobManager jobManager) : base(schedulesRepo)
        {
            _releasesRepo = releasesRepo;
            _jobManager = jobManager;
        }

        public IQueryable<UiProcessSchedule> FindAll(string[] includedPaths = null)
        {
            return mainRepo.GetQuery(null, true);
        }

        /// <summary>
        /// The release is loaded before the enabled check, and disabled schedules are rejected. The
        /// job is registered first so that its returned key can be stored on the entity before it
        /// is saved.
        /// </summary>
        public override async Task<long> CreateAsync(UiProcessSchedule schedule)
        {
            var release = await _releasesRepo.GetAsync(schedule.ReleaseId);
            if(!schedule.Enabled)
            {
                throw new NotSupportedException("Cannot create disabled schedule");
            }
            var jobArgs = CreateStartProcessArgs(schedule, release);
            var externalJobKey = await _jobManager.AddRecurringJobAsync<StartProcessJob, StartProcessArgs>(
                jobArgs, schedule.StartProcessCron, GetReleaseInfo(release));
            schedule.ExternalJobKey = externalJobKey;
            return await base.CreateAsync(schedule);
        }

        /// <summary>
        /// Only an enabled schedule has its job updated, using the key saved earlier. A disabled
        /// schedule is only saved, and no job is created for it here.
        /// </summary>
        public override async Task UpdateAsync(UiProcessSchedule schedule)
        {
            if(schedule.Enabled)
            {
                var release = await _releasesRepo.GetAsync(schedule.ReleaseId, null, true);
                var jobArgs = CreateStartProcessArgs(schedule, release);
                await _jobManager.UpdateRecurringJobAsync<StartProcessJob, StartProcessArgs>(
                    schedule.ExternalJobKey, jobArgs, schedule.StartProcessCron, GetReleaseInfo(release));
            }
            await base.UpdateAsync(schedule);
        }

        /// <summary>
        /// Does nothing when tenantId is null. Otherwise it collects the job key and cron
        /// expression of every schedule returned by GetAll and passes them to the job manager in
        /// one call.
        /// </summary>
        public void HandleTimeZoneChange(TimeZoneInfo timeZone, int? tenantId)
        {
            if(tenantId.HasValue)
            {
                var keyCronPairs = mainRepo.GetAll().Select(s => new KeyCronPair
                {
                    JobKey = s.ExternalJobKey,
                    CronExpression = s.StartProcessCron
                }).ToArray();
                _jobManager.RescheduleJobsOnNewTimezone(keyCronPairs, timeZone);
            }
        }

        /// <summary>
        /// A null or empty id list is a no-op, and schedules already in the requested state are
        /// skipped. Enabling creates a new recurring job and replaces the stored key. Disabling
        /// deletes the job but leaves the old key on the entity. Every exception is rethrown as one
        /// UserFriendlyException message, and exceptions that are not user-friendly are logged
        /// first.
        /// </summary>
        public async Task SetEnabledAsync(long[] scheduleIds, bool enabled)
        {
            if(scheduleIds == null || scheduleIds.Length == 0)
            {
                return;
            }
            try
            {
                foreach(var scheduleId in scheduleIds)
                {
                    var dbSchedule = await GetInstanceAsync(scheduleId, null, false);
                    if(enabled != dbSchedule.Enabled)
                    {
                        if(enabled)
                        {
                            var release = await _releasesRepo.GetAsync(dbSchedule.ReleaseId);
                            var jobArgs = CreateStartProcessArgs(dbSchedule, release);
                            dbSchedule.ExternalJobKey = await _jobManager.AddRecurringJobAsync<StartProcessJob, StartProcessArgs>(
                                jobArgs, dbSchedule.StartProcessCron, GetReleaseInfo(release));
                        }
                        else
                        {
                            await _jobManager.DeleteRecurringJobAsync(dbSchedule.ExternalJobKey);
                        }
                        dbSchedule.Enabled = enabled;
                        await mainRepo.UpdateAsync(dbSchedule);
                        // Each changed schedule is flushed before the next id is processed.
                        await UnitOfWorkManager.Current.SaveChangesAsync();
                    }
                }
            }
            catch(UserFriendlyException)
            {
                throw new UserFriendlyException(ErrorMessages.SchedulesCouldntBeEnabledDisabled);
            }
            catch(Exception ex)
            {
                Logger.Error(ex.ToString());
                throw new UserFriendlyException(ErrorMessages.SchedulesCouldntBeEnabledDisabled);
            }
        }

        /// <summary>
        /// An id with no matching row is ignored. The job is deleted only for enabled schedules,
        /// because disabling one already deleted its job.
        /// </summary>
        public override async Task DeleteAsync(long id)
        {
            var schedule = await mainRepo.GetAsync(id, null, false);
            var entity = schedule;
            if(entity != null)
            {
                if(entity.Enabled)
                {
                    await _jobManager.DeleteRecurringJobAsync(entity.ExternalJobKey);
                    Logger.InfoFormat("Job {0} was deleted", entity.ExternalJobKey);
                }
                await mainRepo.DeleteAsync(entity);
            }
        }

        /// <summary>
        /// Job keys of enabled schedules are removed in a single batch call before the rows are
        /// deleted one by one. For example, with two enabled schedules and one disabled schedule,
        /// two keys are sent and three rows are deleted.
        /// </summary>
        public async Task DeleteAsync(List<UiProcessSchedule> schedules)
        {
            if(schedules == null)
            {
                return;
            }
            var jobKeys = schedules.Where(s => s.Enabled).Select(sch => sch.ExternalJobKey).ToArray();
            if(jobKeys.Length > 0)
            {
                await _jobManager.DeleteRecurringJobsAsync(jobKeys);
                Logger.InfoFormat("Jobs {0} were deleted", String.Join(", ", jobKeys));
            }
            foreach(var schedule in schedules)
            {
                await mainRepo.DeleteAsync(schedule);
            }
        }

        public DateTime? GetCronNextOccurence(string cronString)
        {
            return _jobManager.GetCronNextOccurence(cronString);
        }

        /// <summary>
        /// Detaches the robot from the ExecutorRobots collection of each schedule that references
        /// it. The collection is loaded through the include path, and nothing is saved here.
        /// </summary>
        internal void DeleteRobotScheduleTargets(UiRobot robotToDelete)
        {
            mainRepo.GetQuery(new[] { "ExecutorRobots" }, false).Where(s => s.ExecutorRobots.Any(r => r.Id == robotToDelete.Id)).ToList().ForEach(s => s.ExecutorRobots.Remove(robotToDelete));
        }

        /// <summary>
        /// The integer StartStrategy serves both as the robot count and as the selector for the
        /// strategy. A missing stop strategy defaults to Kill.
        /// </summary>
        private StartProcessArgs CreateStartProcessArgs(UiProcessSchedule schedule, UiRelease release)
        {
            var args = new StartProcessArgs
            {
                ReleaseKey = release.Key,
                StopInterval = schedule.StopProcessExpression,
                StopStrategy = schedule.StopStrategy ?? StopStrategy.Kill,
                Strategy = GetStartStrategy(schedule.StartStrategy),
                Source = JobSource.Schedule,
                NoOfRobots = schedule.StartStrategy,
                RobotIds = schedule.ExecutorRobots.Select(er => er.Id).ToList()
            };
            return args;
        }

        /// <summary>
        /// For example, 0 gives Specific, -1 gives All, and 3 gives RobotCount, with NoOfRobots
        /// also set to 3.
        /// </summary>
        private StartStrategy GetStartStrategy(int startStrategy)
        {
            switch(startStrategy)
            {
                case 0:
                    return StartStrategy.Specific;
                case -1:
                    return StartStrategy.All;
                default:
                    return StartStrategy.RobotCount;
            }
        }

        /// <summary>
        /// For example, a release named Invoices with Id 7 yields "StartProcessJob for release
        /// Invoices[7]".
        /// </summary>
        private static string GetReleaseInfo(UiRelease release)
        {
            return $"StartProcessJob for release {release.Name}[{release.Id}]";
        }
    }
}
