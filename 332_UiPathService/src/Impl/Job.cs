using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Settings;

namespace UiPath.Service.Impl
{
    /// <summary>
    /// One job on this robot: its process package is installed, then an executor runs it; Completed is
    /// raised once, when the executor exits, the start fails or the job is stopped before its executor runs.
    /// </summary>
    public sealed class Job : IJob
    {
        private readonly object _session;
        private readonly IExecutorFactory _executorFactory;
        private readonly IPackageService _packageService;
        private readonly CancellationTokenSource _startCancellation = new CancellationTokenSource();
        private IExecutor _executor;
        private JobState _state = JobState.Pending;
        private int _completed;

        public Job(JobModel job, UserIdentity user, object session, IExecutorFactory executorFactory, IRobotSettings robotSettings,
            IPackageService packageService, MediaUploader mediaUploader, ITelemetryIdentityProvider identityProvider, Guid? masterJobId)
        {
            JobDefinition = job;
            User = user;
            _session = session;
            _executorFactory = executorFactory;
            _packageService = packageService;
            MasterJobId = masterJobId;
        }

        public Guid Id => JobDefinition.Id;

        public JobModel JobDefinition { get; }

        public Guid? MasterJobId { get; }

        public UserIdentity User { get; }

        public event EventHandler<EndedJobStatus> Completed;

        public async void Start(IUserCredential credential)
        {
            try
            {
                var items = await _packageService.InstallProcess(JobDefinition, _startCancellation.Token);
                JobDefinition.WorkflowFile = items.NuGetPackage;
                _startCancellation.Token.ThrowIfCancellationRequested();
                _executor = _executorFactory.Create(new CreateExecutorArgs(JobDefinition, credential, _session));
                _executor.Exited += (_, result) => Complete(result.Completed ? JobState.Successful : JobState.Faulted, result);
                _state = JobState.Running;
                await _executor.Start();
            }
            catch (OperationCanceledException ex)
            {
                Complete(JobState.Stopped, JobResult.CanceledResult(Id, ex));
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Job {JobDefinition.NameAndId} failed to start: {ex}");
                Complete(JobState.Faulted, new JobResult { JobId = Id, Error = ex });
            }
        }

        public void Stop(StopStrategy strategy, bool shutdown = false)
        {
            if (_executor == null)
            {
                _startCancellation.Cancel();
                return;
            }

            _executor.Stop(strategy);
        }

        public async Task Pause()
        {
            if (_executor != null && await _executor.Pause())
            {
                _state = JobState.Paused;
            }
        }

        public async Task Resume()
        {
            if (_executor != null && await _executor.Resume())
            {
                _state = JobState.Running;
            }
        }

        public RunningJobStatus GetStatus() =>
            new RunningJobStatus { JobId = Id, State = _state, ProcessName = JobDefinition.ProjectName, User = User };

        public IntPtr OpenFile(FileStream stream) => stream.SafeFileHandle.DangerousGetHandle();

        private void Complete(JobState state, JobResult result)
        {
            if (Interlocked.Exchange(ref _completed, 1) == 1)
            {
                return;
            }

            _state = state;
            Completed?.Invoke(this, new EndedJobStatus
            {
                JobId = Id, State = state, Info = result.Error?.Message, OutputArguments = result.OutputArguments,
                Status = result.Status, Result = result, Process = JobDefinition.Process, ProjectName = JobDefinition.ProjectName,
            });
        }
    }
}
