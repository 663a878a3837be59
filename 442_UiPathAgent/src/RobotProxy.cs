/*
 * A client for the robot's user-services named pipe. It forwards each agent operation to a CoreIpc
 * proxy and raises each callback from the service as a plain .NET event. It registers itself as
 * the callback instance, and callbacks are run through the given TaskScheduler. Before each
 * connection, Communication.EnsureUserHost is invoked.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Service.Api;

namespace UiPath.Agent
{
    public class RobotProxy : IRobotProxy, IAgentOperations, IAgentEvents
    {
        private readonly IAgentOperations _inner;

        public RobotProxy(TaskScheduler scheduler = null)
        {
            // The scheduler is passed to the builder. With the one from AgentAppBootstrapper,
            // callbacks are scheduled on the UI synchronization context.
            _inner = IpcHelpers.CreateProxy<IAgentOperations, IAgentEvents>(
                Communication.UserServicesPipe(),
                builder => builder.OnConnecting(Communication.EnsureUserHost) //because we're not a service
                    .CallbackInstance(this)
                    .TaskScheduler(scheduler));
        }

        public event System.Action<JobCompletedEventArgs> JobCompleted;
        public event System.Action<JobStatusChangedEventArgs> JobStatusChanged;
        public event System.Action<ProcessListUpdatedArgs> ProcessListUpdated;
        public event System.Action<RobotStatusChangedEventArgs> RobotStatusChanged;

        /// <summary>
        /// Each callback raises its event synchronously, with no effect when there are no
        /// subscribers, and returns a completed task. Handlers run before the service sees the call
        /// finish, and an exception in a handler propagates out of the callback.
        /// </summary>
        Task IAgentEvents.OnJobCompleted(JobCompletedEventArgs args) { JobCompleted?.Invoke(args); return Task.CompletedTask; }
        Task IAgentEvents.OnJobStatusChanged(JobStatusChangedEventArgs args) { JobStatusChanged?.Invoke(args); return Task.CompletedTask; }
        Task IAgentEvents.OnProcessListUpdated(ProcessListUpdatedArgs args) { ProcessListUpdated?.Invoke(args); return Task.CompletedTask; }
        Task IAgentEvents.OnRobotStatusChanged(RobotStatusChangedEventArgs args) { RobotStatusChanged?.Invoke(args); return Task.CompletedTask; }

        /// <summary>
        /// Each operation passes its arguments straight to the pipe proxy, with no extra logic.
        /// </summary>
        public Task<bool> InstallProcess(InstallProcessParameters parameters, CancellationToken ct = default(CancellationToken)) => _inner.InstallProcess(parameters, ct);
        public Task PauseJob(PauseJobParameters parameters) => _inner.PauseJob(parameters);
        public Task RefreshStatus(RefreshStatusParameters parameters) => _inner.RefreshStatus(parameters);
        public Task ResumeJob(ResumeJobParameters parameters) => _inner.ResumeJob(parameters);
        public Task<JobData> StartAgentJob(StartJobParameters parameters) => _inner.StartAgentJob(parameters);
        public Task<bool> StopJob(StopJobParameters parameters) => _inner.StopJob(parameters);
        public Task<ProjectDetails> GetProjectDetails(GetProjectDetailsParameters parameters,
            CancellationToken ct = default(CancellationToken)) => _inner.GetProjectDetails(parameters, ct);
    }
}
