/*
 * Hosts a named-pipe IPC endpoint that receives debugger callbacks from a robot running a job, and
 * forwards job commands to the robot proxy. The constructor builds an endpoint name that is unique
 * per instance from the app domain name and a new GUID. It limits pipe access through
 * IOHelpers.AllowCurrentUser, registers this object for IDebuggerEvents with IDebugger as the
 * callback contract, and starts the host. RunJob stamps that endpoint name on the job so the robot
 * can call back. It also records the job id that StopJob later uses. Incoming logs, exceptions and
 * track records are raised as events.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Models
{
    public class DebuggerProxy : IDebuggerEvents
    {
        private readonly IStudioOperations _robotProxy;
        private readonly ServiceHost _debuggingHost;
        private readonly string _endpointName;
        /// <summary>
        /// Holds only the id from the most recent RunJob; before any RunJob it is Guid.Empty, which
        /// StopJob would then pass on.
        /// </summary>
        private Guid _lastJobId;

        public DebuggerProxy(IStudioOperations robotProxy)
        {
            _endpointName = $"{AppDomain.CurrentDomain.FriendlyName}_{Guid.NewGuid()}";
            _robotProxy = robotProxy;

            var settings = Communication.RobotPipeSettings(_endpointName);
            settings.AccessControl = security => { IOHelpers.AllowCurrentUser(security); };

            _debuggingHost = new ServiceHostBuilder(IpcHelpers.BasicIpcServiceProvider())
                             .UseNamedPipes(settings)
                             .AddEndpoint<IDebuggerEvents, IDebugger>(this)
                             .Build();

            // The host's run task is not awaited, so the constructor returns while the host keeps
            // serving in the background.
            _debuggingHost.RunAsync();
        }

        public event EventHandler<LogEventArgs> LogReceived;
        public event AsyncEventHandler<TrackReceivedArgs> TrackReceived;
        public event EventHandler<Message<ExceptionRecord>> ExceptionReceived;

        public Task OnLog(string logMessage, CancellationToken cancellationToken)
        {
            // With no subscriber the log is dropped, and the call still completes at once.
            LogReceived?.Invoke(this, new LogEventArgs(logMessage));
            return Task.CompletedTask;
        }

        public Task<RunJobResult> RunJob(JobModel jobModel)
        {
            _lastJobId = jobModel.Id;
            jobModel.DebugEndpointName = _endpointName;
            return _robotProxy.RunJob(new RunJobArgs(jobModel) { FromStudio = true });
        }

        public Task OnException(Message<ExceptionRecord> exceptionMessage, CancellationToken cancellationToken)
        {
            ExceptionReceived?.Invoke(this, exceptionMessage);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A track record becomes a pause only when some handler sets ShouldPause to true.
        /// ShouldPause defaults to false, so with no handler or on any exception (traced here) the
        /// robot is told not to break.
        /// </summary>
        public async Task<bool> OnShouldBreak(Message<TrackRecord> trackMessage, CancellationToken cancellationToken)
        {
            try
            {
                var args = new TrackReceivedArgs(trackMessage);
                await TrackReceived.SafeInvokeAsync(this, args);
                return args.ShouldPause;
            }
            catch (Exception ex)
            {
                ex.Trace();
                return false;
            }
        }

        public Task StopJob()
        {
            return _robotProxy.StopJob(_lastJobId);
        }

        public Task RemovePersistenceFile(Guid persistenceId)
        {
            return _robotProxy.RemovePersistenceFile(persistenceId);
        }
    }

    public class TrackReceivedArgs
    {
        public bool ShouldPause { get; set; }
        public TrackRecord Record => Message.Payload;
        public Message<TrackRecord> Message { get; }

        /// <summary>
        /// Wraps a bare record in a Message so Record and Message always refer to the same payload.
        /// </summary>
        public TrackReceivedArgs(TrackRecord record) : this(new Message<TrackRecord>(record))
        {

        }

        public TrackReceivedArgs(Message<TrackRecord> message)
        {
            Message = message;
        }
    }
}
