/*
 * Manages job records for robot process runs. It creates batches of pending jobs for a release on
 * robots chosen by a start strategy, and stops batches by cancelling or signalling them. It
 * applies job states reported by robots and answers robot polls with the next command. Outgoing
 * notifications (JobStateUpdated, RobotCommandEvent) are attached to the current unit of work's
 * Completed event, so they are raised only after that unit of work completes, never at the moment
 * of the change. Commands come from BuildCommand, which delegates to GetProcessExecutionCmd,
 * whether pushed through TriggerCommand or pulled through GetRobotCommands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Events.Bus;
using Abp.Timing;
using Abp.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.Core.BackgroundJobs;
using UiPath.Core.Enums;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
using UiPath.Core.Model.Assets;
using UiPath.Core.Model.Notifications;
using UiPath.Core.Resources;
using UiPath.Core.Services.Assets;
using UiPath.Core.Extensions;

namespace UiPath.Core.Services
{
    /// <summary>
    /// Job entity manager that combines the asset, session, release and robot managers to decide
    /// which robots run a release and what each robot is told to do.
    /// </summary>
    public class JobsManager : EntityManager<UiJob>
    {
        #region Dependencies

        private readonly AssetsManager _assetsManager;
        private readonly SessionsManager _sessionsManager;
        private readonly ReleasesManager _releasesManager;
        private readonly RobotsManager _robotsManager;

        /// <summary>
        /// Publicly settable so it can be replaced after construction; the constructor gives it the
        /// null bus so the Trigger calls in the Completed handlers always have a target.
        /// </summary>
        public IEventBus EventBus { get; set; }

        #endregion

        public JobsManager(IUiPathRepository<UiJob> jobsRepository,
            AssetsManager assetsManager,
            SessionsManager sessionsManager,
            ReleasesManager releasesManager,
            RobotsManager robotsManager)
            : base(jobsRepository)
        {
            _assetsManager = assetsManager;
            _sessionsManager = sessionsManager;
            _releasesManager = releasesManager;
            _robotsManager = robotsManager;
            EventBus = NullEventBus.Instance;

        }

        /// <summary>
        /// Updates the status of the jobs
        /// </summary>
        /// <param name="jobsStatus"></param>
        /// <param name="reportingTime"></param>
        /// <returns></returns>
        public async Task<IEnumerable<UiJob>> UpdateAsync(IEnumerable<JobStatus> jobsStatus,
            DateTime reportingTime)
        {
            // Holds only the jobs that UpdateJobAsync returns, meaning those that started running
            // or reached Successful or Faulted.
            var alertedJobs = new List<UiJob>();

            // If we don't have jobs to update we do nothing
            if (jobsStatus == null) return alertedJobs;

            // For each job we update the state if it is required
            foreach (var jobStatus in jobsStatus)
            {
                // Each status is handled in isolation. A malformed key makes Guid.Parse throw, and
                // an unknown key makes UpdateJobAsync throw; either is logged at Info level and
                // the remaining statuses are still processed.
                try
                {
                    var uidJob = Guid.Parse(jobStatus.JobKey);
                    // An all-zero key is skipped without a lookup.
                    if (uidJob == Guid.Empty) continue;
                    var updatedEntity = await UpdateJobAsync(uidJob, jobStatus.JobState,reportingTime, jobStatus.Info);
                    if (updatedEntity != null) alertedJobs.Add(updatedEntity);
                }
                catch (Exception ex)
                {
                    Logger.Info(ex.ToString());
                }
            }

            return alertedJobs;
        }

        /// <summary>
        /// Gets the next command of the jobs for the robots
        /// </summary>
        /// <param name="robots"></param>
        /// <returns></returns>
        public IEnumerable<RobotCommand> GetRobotCommands(Dictionary<string, JobState> robots)
        {
            // Each dictionary entry pairs a robot key string with the job state that robot
            // reported; GetCommandForRobot compares that state with the robot's oldest open job.
            var nextCommands = new List<RobotCommand>();
            // If we don't have running robot we do nothing
            if (robots == null) return nextCommands;

            // Get the command for all of the robots
            foreach (var robot in robots)
            {
                var command = GetCommandForRobot(robot.Key, robot.Value);
                // GetCommandForRobot returns null only when the key is not a GUID, so such robots
                // get no entry at all rather than a none command.
                if (command != null) nextCommands.Add(command);
            }

            return nextCommands;
        }

        public async Task<Guid> BatchCreateJobsAsync(StartProcessArgs args)
        {
            var releaseKey = args.ReleaseKey;
            // An unknown release key fails the whole call before any robot is chosen.
            var release = _releasesManager.FindAll(new[] { "Environment" }, false)
                .FirstOrDefault(r => r.Key == releaseKey);

            if (release == null) throw new UserFriendlyException(ErrorMessages.InvalidReleaseKey);

            IEnumerable<UiRobot> robots = null;

            switch (args.Strategy)
            {
                case StartStrategy.All:
                    robots = release.Environment.Robots;
                    break;
                case StartStrategy.Specific:
                    robots = _robotsManager.FindAll(null, true).Where(r => args.RobotIds.Contains(r.Id)).ToList();
                    break;
                case StartStrategy.RobotCount:
                    robots = _sessionsManager.FindAll(new[] { "Robot" }, true)
                        .Where(rs => rs.Robot.Environments.Any(env => env.Id == release.Environment.Id))
                        .OrderBy(rs => rs.State)
                        .ThenByDescending(rs => rs.ReportingTime)
                        .Select(rs => rs.Robot)
                        .Take(args.NoOfRobots)
                        .ToList();
                    break;
                default:
                    throw new InvalidOperationException(ErrorMessages.InvalidTarget);
            }

            if (!robots.Any()) throw new Exception(ErrorMessages.NoRobotsAvailable);

            // One key is shared by every job created in this call; BatchStopJobs later uses it to
            // find the batch.
            var batchExecutionKey = Guid.NewGuid();

            foreach (var robot in robots)
            {
                try
                {
                    // A robot that already has a Pending job for this release is skipped, so
                    // repeated starts do not queue duplicates. The batch key is still returned
                    // even if every robot was skipped.
                    var job = GetInstance(
                        j => j.State == JobState.Pending &&
                             j.RobotId == robot.Id &&
                             j.ReleaseId == release.Id, null, true);

                    if (job != null) continue;

                    var newJob = new UiJob
                    {
                        Key = Guid.NewGuid(),
                        ReleaseId = release.Id,
                        RobotId = robot.Id,
                        State = JobState.Pending,
                        TenantId = robot.TenantId,
                        BatchExecutionKey = batchExecutionKey,
                        Source = args.Source
                    };

                    var jobId = await CreateAsync(newJob);

                    // The job is read back by its new id, and the command is built from that
                    // stored record.
                    var createdJob = await GetInstanceAsync(jobId, null, true);
                    // jobId is declared inside the loop, so each handler raises the event for its
                    // own job once the unit of work completes.
                    UnitOfWorkManager.Current.Completed += (sender, eventArgs) => EventBus.Trigger(new JobStateUpdated { JobId = jobId ,IsNew = true});
                    
                    TriggerCommand(createdJob);
                }
                catch (Exception ex)
                {
                    // A failure for one robot is logged and the loop moves on to the next robot.
                    Logger.Error(ex.ToString());
                }

            }
            await UnitOfWorkManager.Current.SaveChangesAsync();
            return batchExecutionKey;
        }


        /// <summary>
        /// When singleJob is given, only that job is stopped and batchExecutionKey is not used.
        /// </summary>
        public async Task BatchStopJobs(Guid batchExecutionKey, StopStrategy strategy, UiJob singleJob = null)
        {
            var jobs = new List<UiJob>();
            if (singleJob == null)
            {
                // Only jobs of the batch that are not yet Canceled, Faulted or Successful are
                // stopped.
                jobs = FindAll(null, true).Where(j => j.BatchExecutionKey == batchExecutionKey)
                .Where(j => j.State != JobState.Canceled && j.State != JobState.Faulted && j.State != JobState.Successful)
                .ToList();
            }
            else
            {
                jobs.Add(singleJob);
            }

            // An empty set is only logged; the loop below then does nothing.
            if (!jobs.Any()) Logger.Debug(ErrorMessages.UndefinedJobsForStop);

            // Save batch stop time
            var stopTime = Clock.Now;

            foreach (var job in jobs)
            {
                // A Pending job is cancelled directly, with StartTime and EndTime both set to the
                // shared stop time, and no robot command is sent.
                if (job.State == JobState.Pending)
                {
                    job.State = JobState.Canceled;
                    job.StartTime = stopTime;
                    job.EndTime = stopTime;
                    await UpdateAsync(job);
                }
                else
                {
                    // Other jobs move to an intermediate state: Terminating for Kill, Canceling
                    // for any other strategy. The robot gets a stop command, and the final state
                    // arrives later through UpdateJobAsync.
                    job.State = strategy == StopStrategy.Kill ? JobState.Terminating : JobState.Canceling;
                    
                    await UpdateAsync(job);
                    TriggerCommand(job);
                }
                // The foreach variable is scoped per iteration, so each handler reads its own job.
                // Its state and times are read when the unit of work completes.
                UnitOfWorkManager.Current.Completed += (sender, eventArgs) => EventBus.Trigger(new JobStateUpdated
                {
                    JobId = job.Id,
                    State = job.State.ToString(),
                    StartTime = job.StartTime,
                    EndTime = job.EndTime
                });
            }
        }
        
        /// <summary>
        /// True when the release has any job that is not Successful, Faulted or Canceled, which
        /// includes Pending, Running, Canceling and Terminating jobs.
        /// </summary>
        public async Task<bool> AreJobsRunning(long releaseId)
        {
            return (await mainRepo.FindAsync(
                j =>
                    j.ReleaseId == releaseId &&
                    (j.State != JobState.Successful && j.State != JobState.Faulted && j.State != JobState.Canceled), null, true))
                    .Any();
        }

        #region Private methods

        /// <summary>
        /// Check if the new state is valid, if it is sets the new state and updates the times
        /// Returns the updated job if the state change is significant in any other case it returns null
        /// </summary>
        /// <param name="jobKey"></param>
        /// <param name="newState"></param>
        /// <param name="reportingTime"></param>
        /// <returns></returns>
        private async Task<UiJob> UpdateJobAsync(Guid jobKey, JobState newState, DateTime reportingTime, string info)
        {
            var job = FindAll(new[] { "Robot", "Release" }, false)
                .FirstOrDefault(j => j.Key == jobKey);
            // This exception is caught per status by UpdateAsync, so an unknown key only skips
            // that entry.
            if (job == null) throw new InvalidOperationException(ErrorMessages.UndefinedJob);

            var jobOldState = job.State;
            // A job already in a final state is left untouched. A job reporting the state it
            // already has is left untouched unless the reported info text differs.
            if (jobOldState == newState || IsFinalState(jobOldState) )
            {
                if (job.Info == info || IsFinalState(jobOldState))
                    return null;
            }

            // Once a job is Canceling or Terminating, only a final state is accepted. For example,
            // a Canceling job that reports Running is ignored, but a report of Canceled is
            // applied.
            if (IsCancelingState(job.State) && (!IsFinalState(newState)))
            {
                return null;
            }

            // StartTime is set only on the Pending to Running transition, using the robot's
            // reporting time.
            if (jobOldState == JobState.Pending && newState == JobState.Running)
            {
                job.StartTime = reportingTime;
            }


            // Entering a final state stamps EndTime. If the job never reported Running, StartTime
            // is backfilled, so a Pending job reporting Faulted gets StartTime and EndTime both
            // equal to reportingTime.
            if (!IsFinalState(jobOldState) && IsFinalState(newState))
            {
                job.EndTime = reportingTime;
                if (job.StartTime == null) job.StartTime = reportingTime;
            }

            job.State = newState;
            job.Info = info;

            await base.UpdateAsync(job);

            // The event is queued for every applied change, including one where only the info text
            // changed.
            UnitOfWorkManager.Current.Completed += (sender, args) => EventBus.Trigger(new JobStateUpdated
            {
                JobId = job.Id,
                State = job.State.ToString(),
                StartTime = job.StartTime,
                EndTime = job.EndTime
            });

            // The job should be returned only on relevant state change
            if (job.State == JobState.Faulted || job.State == JobState.Successful ||
                (jobOldState == JobState.Pending && (job.State == JobState.Running)))
                return job;
            // An applied change that is not relevant, such as Running with new info, is still
            // saved but is not reported to the caller.
            return null;
        }


        private RobotCommand GetCommandForRobot(string robotKey, JobState jobState)
        {
            // If we don't have any jobs for the robot we send none command
            Guid guidRbt;
            // A robot key that is not a GUID yields null, not a none command.
            if (!Guid.TryParse(robotKey, out guidRbt))
            {
                return null;
            }
            // The default reply is a none command addressed to the robot.
            var command = new RobotCommand { RobotKey = guidRbt, Data = new NoneNotification() };
            try
            {
                // We get the oldest job for the robot, it could be null
                var job = FindAll(new[] { "Robot", "Release" }, true).OrderBy(j => j.CreationTime)
                    .FirstOrDefault(j => j.Robot.Key == robotKey &&
                                         (j.State != JobState.Canceled &&
                                         j.State != JobState.Faulted &&
                                         j.State != JobState.Successful));
                // If nothing had changed since the last command sent or the job is null, we return a none command
                if (job == null || (job.State == jobState && jobState != JobState.Pending))
                {
                    // A Pending job is resent on every poll. For example, a Pending job with a
                    // robot that reports Pending gets its start command again, because the
                    // condition excludes Pending. A Running job with a robot that reports Running
                    // gets none.
                    return command;
                }

                return BuildCommand(job);
            }
            catch (Exception ex)
            {
                // Any failure while looking up or building still answers the robot with the none
                // command.
                Logger.Error(ex.ToString());
                return command;
            }
        }

        /// <summary>
        /// Pushes a job's command through the event bus without waiting for a poll.
        /// </summary>
        private void TriggerCommand(UiJob job)
        {
            var rbtCommand = BuildCommand(job);

            // Data is serialized here with camel-case property names, so the sent text reflects
            // the job as it is now, not as it is when the unit of work completes.
            var serializedCommand =
                JsonConvert.SerializeObject(rbtCommand.Data,
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
            // Publishing waits for the unit of work to complete, like the state events.
            UnitOfWorkManager.Current.Completed += (sender, args) =>
                EventBus.Trigger(new RobotCommandEvent
                {
                    RobotKey = rbtCommand.RobotKey.ToString(),
                    Command = serializedCommand
                });
        }

        private RobotCommand BuildCommand(UiJob entity)
        {
            var command = new RobotCommand { RobotKey = Guid.Empty, Data = new NoneNotification() };
            try
            {
                command = new RobotCommand();
                // The robot key is stored as a string and parsed here; any failure in parsing or
                // building the data is logged and the command is still returned.
                command.RobotKey = Guid.Parse(entity.Robot.Key);
                command.Data = GetProcessExecutionCmd(entity, command.RobotKey);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }

            return command;
        }

        private ProcessExecutionNotification GetProcessExecutionCmd(UiJob entity, Guid robotKey)
        {
            // Starts as a none notification, which is returned for any state the switch does not
            // list.
            ProcessExecutionNotification processExecutionCommand = new NoneNotification();
            switch (entity.State)
            {
                // Pending and Running both produce a start command, so a robot polling about a
                // running job receives the start data again.
                case JobState.Pending:
                case JobState.Running:
                    var startProcessCmd = new StartProcessNotification
                    {
                        PackageId = entity.Release.ProcessKey,
                        PackageVersion = entity.Release.CurrentVersion.VersionNumber,
                        ProcessKey = entity.Release.Key,
                        JobKey = entity.Key,
                        ProcessName = entity.Release.Name,
                        Username = entity.Robot.UserName,
                    };
                    // A password is added only when an asset named "RobotCredential" exists, has a
                    // value for this robot and that value holds a credential; otherwise the start
                    // command carries none.
                    var credentialAsset = _assetsManager.GetAssetByName("RobotCredential");
                    if (credentialAsset != null)
                    {
                        // The match compares the stored robot key string with the default
                        // Guid.ToString() text, which is lowercase with hyphens.
                        var credentialAssetValue = credentialAsset.AssetValues.FirstOrDefault(asset => asset.Robot.Key == robotKey.ToString());
                        if (credentialAssetValue != null && credentialAssetValue.Credential != null)
                        {
                            // The stored password is passed through Unprotect before it is placed
                            // in the command.
                            startProcessCmd.Password = credentialAssetValue.Credential.Password.Unprotect();
                        }
                    }
                    
                    processExecutionCommand = startProcessCmd;
                    break;
                // Canceling maps to a soft stop and Terminating maps to a kill, matching the
                // states BatchStopJobs sets.
                case JobState.Canceling:
                    processExecutionCommand = new StopProcessNotification()
                    {
                        JobKey = entity.Key,
                        ProcessKey = entity.Release.Key,
                        StopStrategy = StopStrategy.SoftStop,
                    };
                    break;
                case JobState.Terminating:
                    processExecutionCommand = new StopProcessNotification()
                    {
                        JobKey = entity.Key,
                        ProcessKey = entity.Release.Key,
                        StopStrategy = StopStrategy.Kill,
                    };
                    break;
                // An open-job command should not be built for a finished job. If it is, the
                // inconsistency is logged and a kill stop is sent.
                case JobState.Faulted:
                case JobState.Successful:
                case JobState.Canceled:
                    Logger.Warn(ErrorMessages.InconsistentData);
                    processExecutionCommand = new StopProcessNotification()
                    {
                        JobKey = entity.Key,
                        ProcessKey = entity.Release.Key,
                        StopStrategy = StopStrategy.Kill,
                    };
                    break;
            }

            return processExecutionCommand;
        }

        /// <summary>
        /// Canceling and Terminating are the states that wait for the robot to confirm a stop.
        /// </summary>
        private bool IsCancelingState(JobState state)
        {
            return state == JobState.Canceling || state == JobState.Terminating;
        }

        /// <summary>
        /// Successful, Faulted and Canceled are terminal: UpdateJobAsync ignores further reports
        /// for them, and the open-job queries exclude them.
        /// </summary>
        private bool IsFinalState(JobState state)
        {
            return state == JobState.Successful || state == JobState.Faulted || state == JobState.Canceled;
        }

        #endregion
    }
}
