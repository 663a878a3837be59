/*
 * Keeps an in-memory registry of robot jobs. StartJob builds a Job, subscribes OnJobCompleted,
 * registers it by id and starts it. On completion the job moves from the active dictionary to the
 * finished-status dictionary, so GetJobStatus can still answer for it. Stop, pause, resume and
 * persistence calls find jobs by id in the active set. When the host stops, the private Shutdown
 * sets the shutdown flag, aborts every job, polls until the active set is empty and then raises
 * OnShutdownEnd. The dictionaries are plain Dictionary instances with no locking in this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Properties;
using UiPath.Service.Api;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Core;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Settings;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using IHostApplicationLifetime = Microsoft.Extensions.Hosting.IHostApplicationLifetime;
using JobStatus = UiPath.Service.Core.JobStatus;

namespace UiPath.Service.Impl
{
    public sealed class ExecutionManager : ISingleThreadedHostedService, IExecutionManager
    {
        private readonly IRobotSettings _robotSettings;
        private readonly IExecutorFactory _executorFactory;
        private readonly IPackageService _packageService;
        private readonly IPersistenceBlobManager _persistenceBlobManager;
        private readonly MediaUploader _mediaUploader;
        private readonly IHostApplicationLifetime _applicationLifetime;
        private readonly IEnvironment _environment;
        private readonly ITelemetryIdentityProvider _identityProvider;
        /// <summary>
        /// Active jobs keyed by id; an entry is removed only when that job raises Completed.
        /// </summary>
        private readonly Dictionary<Guid, IJob> _jobs = new Dictionary<Guid, IJob>();
        /// <summary>
        /// Last ended status per job id; a repeated id overwrites the earlier status, and nothing
        /// here ever clears entries.
        /// </summary>
        private readonly Dictionary<Guid, EndedJobStatus> _finishedJobs = new Dictionary<Guid, EndedJobStatus>();
        private bool _acceptNewJobs = true;
        private bool _shutdownRequested;

        public bool AcceptNewJobs
        {
            // Reads false once shutdown is requested, whatever the setter stored; StartJob itself
            // does not consult this property.
            get => _acceptNewJobs && !_shutdownRequested;
            set => _acceptNewJobs = value;
        }

        public event EventHandler<StartJobArgs>       JobStarting;
        public event AsyncEventHandler<ShutdownEventArgs> OnShutdownEnd;

        public ExecutionManager(
            IRobotSettings              robotSettings,
            IExecutorFactory            executorFactory,
            IPackageService             packageService,
            IPersistenceBlobManager     persistenceInstanceManager,
            MediaUploader               mediaUploader,
            IHostApplicationLifetime    applicationLifetime,
            IEnvironment                environment,
            ITelemetryIdentityProvider  identityProvider
        )
        {

            _robotSettings = robotSettings;
            _executorFactory = executorFactory;
            _packageService = packageService;
            _persistenceBlobManager = persistenceInstanceManager;
            _mediaUploader = mediaUploader;
            _applicationLifetime = applicationLifetime;
            _environment = environment;
            _identityProvider = identityProvider;
        }

        /// <summary>
        /// Looks only at active jobs, so a finished or unknown id throws InvalidOperationException.
        /// </summary>
        public IJob GetJob(Guid jobId) =>  
            _jobs.GetOrDefault(jobId) ??
            throw new InvalidOperationException(string.Format(Resources.Robot_CantFindJob, jobId));

        public IReadOnlyCollection<IJob> GetAllJobs()
        {
            // Returns a copied array, so callers iterating it are not affected by later adds or
            // removals.
            return _jobs.Values.ToArray();
        }

        public void StartJob(StartJobArgs args)
        {
            CheckShutdown(Resources.Robot_StartJobFailedShutdown);

            var job = args.JobModel;
            var jobCredential = args.JobCredential;
            var jobIdentity = jobCredential.User;
            var parentId = args.MasterJobId;

            TraceUtils.TracePerformanceEvent($"Start job received for {job.NameAndId} processKey={job.Process?.ProcessKey ?? "null"} source={job.InitiatedBy}");

            // A duplicate id is logged and ignored: JobStarting is not raised and no second Job is
            // created.
            if (_jobs.ContainsKey(job.Id))
            {
                Trace.TraceError($"Job {job.NameAndId} already running!" );
                return;
            }

            // Subscribers run before the Job exists and before SetHandlers is applied to args.
            JobStarting?.Invoke(this, args);
            
            var jobExec = new Job(job, jobIdentity, args.Session, _executorFactory, _robotSettings, _packageService,
                                _mediaUploader, _identityProvider, parentId);
            // The handler is attached and the job is registered before Start, so a completion
            // raised during or after Start finds the entry it must remove.
            jobExec.Completed += OnJobCompleted;
            args.SetHandlers(jobExec);
            _jobs.Add(jobExec.Id, jobExec);
            jobExec.Start(jobCredential);
        }

        public void StopJob(Guid jobId, StopStrategy strategy)
        {
            CheckShutdown(Resources.Robot_CancelJobFailedShutdown);

            Trace.TraceInformation($"Cancel job received for {jobId}");

            var job = GetJob(jobId);

            // For a Studio master job, children whose MasterJobId matches are stopped first, then
            // the master itself.
            if (job.JobDefinition.IsStudioMasterJob)
            {
                _jobs.Values.Where(j => j.MasterJobId == job.Id).ForEach(j => j.Stop(strategy));
            }

            job.Stop(strategy);
        }

        public Task PauseJob(Guid jobId)
        {
            return GetJob(jobId).Pause();
        }

        public Task ResumeJob(Guid jobId)
        {
            return GetJob(jobId).Resume();
        }

        public List<RunningJobStatus> GetRunningJobs(UserIdentity userIdentity)
        {
            Trace.TraceInformation($"{nameof(GetRunningJobs)} for {userIdentity}");

            return _jobs.Values
                .Where(job => userIdentity == job.User)
                .Select(job => job.GetStatus())
                .ToList();
        }

        public JobStatus GetJobStatus(Guid jobId)
        {
            Trace.TraceInformation($"Query job {jobId}");

            // Active jobs take precedence over recorded end states; an id found in neither
            // dictionary yields null.
            if (_jobs.TryGetValue(jobId, out var job))
            {
                return job.GetStatus();
            }

            if (_finishedJobs.TryGetValue(jobId, out var finishedJob))
            {
                return finishedJob;
            }

            return null;
        }

        private async Task Shutdown(CancellationToken ct)
        {
            // A second shutdown throws NotSupportedException instead of aborting jobs twice.
            CheckShutdown(Resources.Robot_ShutdownInProgress);

            Trace.TraceInformation("Shutdown requested!");

            // The flag is set before aborting, so StartJob and StopJob calls arriving while jobs
            // wind down throw.
            _shutdownRequested = true;

            await HandleRunningJobs(RunningJobHandling.Abort, ct);
            await OnShutdownEnd.InvokeAsync(this, new ShutdownEventArgs(ct));
        }

        public async Task HandleRunningJobs(RunningJobHandling jobHandling, CancellationToken ct = default)
        {
            switch (jobHandling)
            {
                case RunningJobHandling.Cancel:
                    // Cancel stops nothing: it throws if any job is active and otherwise returns
                    // at once.
                    if (_jobs.Any())
                    {
                        throw new InvalidOperationException(
                            Resources.Robot_CannotPerformAction_RunningProcesses);
                    }

                    return;
                case RunningJobHandling.Abort:
                    // The values are copied first so that a completion removing an entry does not
                    // alter the collection being enumerated.
                    _jobs.Values.ToArray()
                        .ForEach(job => job.Stop(StopStrategy.CancelThenKill, true));
                    break;
            }

            // Abort and any other value wait here, polling every 50 ms until completions have
            // emptied _jobs; cancelling ct makes Task.Delay throw and ends the wait.
            while (_jobs.Any())
            {
                await Task.Delay(50, ct);
            }
        }

        public PersistenceFile OpenPersistenceFile(Guid jobId, Guid instanceId, bool create)
        {
            // The stream is disposed when the method returns. In service mode the job turns it
            // into a handle first; otherwise only its path is passed on.
            using var stream = _persistenceBlobManager.OpenPersistenceFile(instanceId, create);

            if (RobotDeployment.IsServiceMode)
            {
                var handle = GetJob(jobId).OpenFile(stream);
                return new PersistenceFile(handle);
            }

            return new PersistenceFile(stream.Name);
        }

        public void RemovePersistenceFile(Guid instanceId)
        {
            _persistenceBlobManager.RemovePersistenceFile(instanceId);
        }

        public void OnJobCompleted(object sender, EndedJobStatus status)
        {
            var job = (IJob)sender;
            // Moves the job from the active set to the finished statuses, which keeps GetJobStatus
            // answering and lets HandleRunningJobs' wait loop end.
            _jobs.Remove(job.Id);
            _finishedJobs[job.Id] = status;
        }

        private void CheckShutdown(string errorMessage)
        {
            if (_shutdownRequested)
                throw new NotSupportedException(errorMessage);
        }

        /// <summary>
        /// Only asks the host to stop; the host then calls StopAsync, which runs the private
        /// Shutdown.
        /// </summary>
        public void Shutdown() => _applicationLifetime.StopApplication();

        Task ISingleThreadedHostedService.StartAsync(CancellationToken cancellationToken)
        {
            // Startup only records a telemetry event; no jobs are started here.
            RobotServiceStartTelemetry.TrackRobotServiceStartEvent(_environment, _robotSettings.LoginToConsoleDefault);
            return Task.CompletedTask;
        }

        async Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken)
        {
            // The whole shutdown, including waiting for aborted jobs, is wrapped with a two-minute
            // limit.
            await Shutdown(cancellationToken).WithTimeout(TimeSpan.FromMinutes(2));
        }
    }
}
