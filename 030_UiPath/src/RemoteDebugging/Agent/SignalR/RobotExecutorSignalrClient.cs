/*
 * Connects a remote debugging hub to a local robot executor and relays traffic both ways. Commands
 * from the hub reach OnExecuteCommandAsync, are parsed from JSON and forwarded to the executor.
 * Executor events are turned into numbered notification commands and sent back through the command
 * executor, and each one is also stored for later replay. ExecuteAsync must run first: it
 * connects, builds the protocol objects for the configured version, arms the lifetime supervisor
 * and the periodic alive timer, then waits on the supervisor until the session ends. Alive
 * messages, disconnects, peer status and job completion all reset or stop that one supervisor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using UiPath.Activities.Contracts;
using UiPath.Executor.Debugger.Client;
using UiPath.Executor.Debugger.Client.CallStack.Models;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.RemoteDebugging.Agent.Services;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using Timer = System.Timers.Timer;

namespace UiPath.RemoteDebugging.Agent.SignalR
{
    public partial class RobotExecutorSignalrClient : RobotExecutorProxyClient, IDebugHubClient, IRobotExecutorSignalrClient
    {
        /// <summary>
        /// Reason given to the lifetime supervisor when it is re-armed by Alive messages, by Start
        /// with alive checks on, and by notification recovery.
        /// </summary>
        private const string PeerInactiveError = "Peer inactive timeout.";
        /// <summary>
        /// Repeating timer that sends Alive to the hub. Its interval is set only in ExecuteAsync.
        /// StartAsync stops it when alive checks are disabled.
        /// </summary>
        private readonly Timer _aliveTimer;
        private readonly ISignalrProfilingService _signalrProfilingService;
        private readonly IDebugSignalrProtocolAdapterFactory _protocolAdapterFactory;
        private readonly ISignalrCommandExecutor _commandExecutor;
        private readonly IDebugHubConnection _hubConnection;
        /// <summary>
        /// Watchdog that decides when the agent session ends. ExecuteAsync awaits its StartAsync.
        /// Hub callbacks and job completion reset, stop or pause its timer.
        /// </summary>
        private readonly AgentExecutionLifetimeSupervisor _executionLifetimeSupervisor;

        /// <summary>
        /// Assigned by ExecuteAsync. The Alive and Start handlers read its flags and timeouts, so
        /// ExecuteAsync must run before those commands arrive.
        /// </summary>
        private SignalrDebugSettings _settings;
        /// <summary>
        /// Identity sent in every Alive message. SetProtocolVersion builds it from the protocol
        /// version. StartAsync sets it to null when alive checks are enabled, so later Alive
        /// messages carry no participant.
        /// </summary>
        private DebugParticipant _debugParticipant;
        /// <summary>
        /// Chosen per protocol version by SetProtocolVersion. It builds the Start, locals, track
        /// and exception commands whose format depends on that version.
        /// </summary>
        private IDebugSignalrProtocolAdapter _protocolAdapter;
        /// <summary>
        /// Provided by the protocol adapter and may be null. For that reason it is used with ?.
        /// when notifications are recorded.
        /// </summary>
        private INotificationCommandsRecoveryService _notificationsRecoveryService;

        public RobotExecutorSignalrClient(IRobotExecutorProxy executor, IProjectSetupService projectSetupService, ISignalrProfilingService signalrProfilingService,
            IDebugDataAdapter dataAdapter, IDebugSignalrProtocolAdapterFactory protocolAdapterFactory, ISignalrCommandExecutor signalrCommandExecutor,
            IDebugHubConnection hubConnection) : base(executor, projectSetupService, dataAdapter)
        {
            _signalrProfilingService = signalrProfilingService;
            _protocolAdapterFactory = protocolAdapterFactory;
            _commandExecutor = signalrCommandExecutor;
            _hubConnection = hubConnection;
            // Registers this instance as the receiver of hub callbacks such as OnDisconnectedAsync
            // and OnExecuteCommandAsync.
            _hubConnection.HubClient = this;
            // The supervisor is given StopExecutorAsync as its callback, which ties the session
            // lifetime to stopping the executor.
            _executionLifetimeSupervisor = new AgentExecutionLifetimeSupervisor(StopExecutorAsync);

            _aliveTimer = new Timer
            {
                AutoReset = true,
            };
            _aliveTimer.Elapsed += AliveTimer_Elapsed;

            // On ExecutionStarting, the project is set up first; profiling is configured with the
            // same options only after that setup completes.
            _executor.ExecutionStarting += async (_, o) =>
            {
                await SetupProjectAsync(o);
                _signalrProfilingService.Configure(o);
            };
            // All six executor notification events share one generic handler. That handler picks
            // the outgoing command type from the runtime type of the argument.
            _executor.LogReceived += Executor_NotificationReceived;
            _executor.EventReceived += Executor_NotificationReceived;
            _executor.TrackReceived += Executor_NotificationReceived;
            _executor.ExceptionReceived += Executor_NotificationReceived;
            _executor.ExecutionStarted += Executor_NotificationReceived;
            _executor.ExecutionCompleted += Executor_NotificationReceived;
        }

        public async Task ExecuteAsync(SignalrDebugSettings settings)
        {
            _settings = settings;
            GenerateCancellationToken();
            SetCulture(settings.Culture);
            // The hub connection is opened before SetProtocolVersion runs, and SetProtocolVersion
            // then sets the command-splitting mode on this open connection.
            await _hubConnection.ConnectAsync(settings.HubUrl);

            SetProtocolVersion(settings.ProtocolVersion);
            // Gives the peer StartExecutionTimeoutMilliseconds to show activity before the
            // supervisor acts with the reason "Peer not available".
            await _executionLifetimeSupervisor.ResetTimerAsync(settings.StartExecutionTimeoutMilliseconds, "Peer not available");
            // One Alive is sent right away, before the timer starts, so the peer does not have to
            // wait a full AliveIntervalMilliseconds for the first one.
            await SendAliveAsync();
            _aliveTimer.Interval = settings.AliveIntervalMilliseconds;
            _aliveTimer.Start();

            Trace.TraceInformation("Agent ready and waiting for commands");

            // ExecuteAsync returns only when the supervisor completes, so the caller stays blocked
            // for the whole session.
            await _executionLifetimeSupervisor.StartAsync();
        }

        /// <summary>
        /// Builds the adapter, the recovery service and the participant from one protocol version
        /// so that all three match. Any failure is traced and rethrown, which makes ExecuteAsync
        /// fail before the timers are armed.
        /// </summary>
        internal void SetProtocolVersion(Version protocolVersion)
        {
            try
            {
                _protocolAdapter = _protocolAdapterFactory.Create(protocolVersion);
                _hubConnection.UseCommandSplitting = _protocolAdapter.UseCommandSplitting;
                _notificationsRecoveryService = _protocolAdapter.GetNotificationCommandsRecoveryService();
                _debugParticipant = DebugParticipant.Create(protocolVersion);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Could not create needed protocol {ex}");
                throw;
            }
        }

        /// <summary>
        /// A dropped hub connection does not end the session. The supervisor is only re-armed with
        /// the exception, which leaves time for the connection to come back.
        /// </summary>
        public async Task OnDisconnectedAsync(Exception exception)
        {
            exception.Trace();
            await _executionLifetimeSupervisor.ResetTimerAsync(exception);
        }

        /// <summary>
        /// Routes each hub command to its handler and returns the handler's task. The catch sees
        /// only exceptions thrown before a handler returns its task, such as NotSupportedException
        /// for an unknown type. Faults inside an async handler travel in the returned task instead.
        /// </summary>
        public Task OnExecuteCommandAsync(ExecutorCommandType commandType, string jsonCommand)
        {
            try
            {
                switch (commandType)
                {
                    case ExecutorCommandType.RecoverNotifications:
                        return RecoverNotificationsAsync(jsonCommand);
                    case ExecutorCommandType.Start:
                        return StartAsync(jsonCommand);
                    case ExecutorCommandType.Stop:
                        return StopAsync(jsonCommand);
                    case ExecutorCommandType.CancelSuspended:
                        return CancelSuspendedAsync(jsonCommand);
                    case ExecutorCommandType.Continue:
                        return ContinueAsync(jsonCommand);
                    case ExecutorCommandType.Resume:
                        return ResumeAsync(jsonCommand);
                    case ExecutorCommandType.StepInto:
                        return StepIntoAsync(jsonCommand);
                    case ExecutorCommandType.StepOver:
                        return StepOverAsync(jsonCommand);
                    case ExecutorCommandType.StepOut:
                        return StepOutAsync(jsonCommand);
                    case ExecutorCommandType.SetPauseRule:
                        return SetPauseRuleAsync(jsonCommand);
                    case ExecutorCommandType.Break:
                        return BreakAsync(jsonCommand);
                    case ExecutorCommandType.SetBreakpoints:
                        return SetBreakpointsAsync(jsonCommand);
                    case ExecutorCommandType.SetSlowStepping:
                        return SetSlowSteppingAsync(jsonCommand);
                    case ExecutorCommandType.EvaluateExpression:
                        return EvaluateExpressionAsync(jsonCommand);
                    case ExecutorCommandType.EvaluateAssignmentExpression:
                        return EvaluateAssignmentExpressionAsync(jsonCommand);
                    case ExecutorCommandType.GetLocals:
                        return GetLocalsAsync(jsonCommand);
                    case ExecutorCommandType.GetCallstack:
                        return GetCallstackAsync(jsonCommand);
                    case ExecutorCommandType.Alive:
                        // A peer Alive re-arms the watchdog only when alive checks are enabled;
                        // otherwise it is ignored.
                        return _settings.IsAliveEnabled ? _executionLifetimeSupervisor.ResetTimerAsync(PeerInactiveError) : Task.CompletedTask;
                    case ExecutorCommandType.ClientStatus:
                        // An empty or whitespace status means the peer closed its connection, so
                        // the session is stopped. Any other text is treated as a dropped
                        // connection, and the timer is only re-armed so the peer can return.
                        if (string.IsNullOrWhiteSpace(jsonCommand))
                        {
                            Trace.WriteLine("Peer closed its hub connection");
                            return _executionLifetimeSupervisor.StopAsync();
                        }
                        else
                        {
                            Trace.TraceWarning("Peer hub connection dropped - " + jsonCommand);
                            return _executionLifetimeSupervisor.ResetTimerAsync("Peer connection dropped");
                        }
                    default:
                        throw new NotSupportedException($"Command {commandType} not supported");
                }
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(RobotExecutorSignalrClient)} - command {commandType}");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Base cleanup runs first. The timer and supervisor are disposed only on an explicit
        /// dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _aliveTimer.Dispose();
                _executionLifetimeSupervisor.Dispose();
            }
        }

        /// <summary>
        /// Event handler for the timer, declared async void. SendAliveAsync traces its own
        /// exceptions, so a failed send does not escape onto the timer thread.
        /// </summary>
        private async void AliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await SendAliveAsync();
        }

        private async Task SendAliveAsync()
        {
            try
            {
                // Argument1 can be null here once StartAsync has cleared the participant.
                var aliveCommand = new ExecutorCommand<DebugParticipant>
                {
                    Argument1 = _debugParticipant,
                };
                await _commandExecutor.ExecuteAsync(ExecutorCommandType.Alive, aliveCommand);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private async Task SetPauseRuleAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand<PauseRule>>(jsonCommand);
            // The pause rule received from the peer is converted into its local form before it
            // reaches the executor.
            var pauseRule = _dataAdapter.CreateLocalPauseRule(command.Argument1);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.SetPauseRule, command?.Id,
                () => _executor.SetPauseRuleAsync(pauseRule));
        }

        private async Task ContinueAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand<ErrorAction>>(jsonCommand);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.Continue, command?.Id,
                () => _executor.ContinueAsync(command.Argument1));
        }

        private async Task SetSlowSteppingAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand<bool>>(jsonCommand);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.SetSlowStepping, command?.Id,
                () => _executor.SetSlowSteppingAsync(command.Argument1));
        }

        private async Task SetBreakpointsAsync(string jsonCommand)
        {
            // Breakpoints arrive as a read-only map from a string key to that key's breakpoints
            // and are passed to the executor unchanged.
            var command = JsonConvert.DeserializeObject<ExecutorCommand<ReadOnlyDictionary<string, IEnumerable<Breakpoint>>>>(jsonCommand);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.SetBreakpoints, command?.Id,
                () => _executor.SetBreakpointsAsync(command?.Argument1));
        }

        private async Task RecoverNotificationsAsync(string jsonCommand)
        {
            // Reset timer while we synchronize
            if (_executionLifetimeSupervisor.IsTimerEnabled)
            {
                await _executionLifetimeSupervisor.ResetTimerAsync(PeerInactiveError);
            }

            var command = JsonConvert.DeserializeObject<ExecutorCommand<RecoverNotificationsArgs>>(jsonCommand);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.RecoverNotifications, command?.Id,
                () => RecoverNotificationsAsync(command?.Argument1));
        }

        /// <summary>
        /// Missing arguments are a silent no-op. Each stored notification is replayed in the order
        /// the recovery service returns it. Replaying goes through ExecuteNotificationCommandAsync,
        /// so every replayed command is recorded again before it is sent.
        /// </summary>
        private async Task RecoverNotificationsAsync(RecoverNotificationsArgs args)
        {
            if (args == null)
            {
                return;
            }

            var notifications = _notificationsRecoveryService.GetNotificationCommands(args);
            foreach (var notification in notifications)
            {
                await ExecuteNotificationCommandAsync(notification.CommandType, notification.Command);
            }
        }

        private async Task StartAsync(string jsonCommand)
        {
            try
            {
                // The Start payload is parsed by the version-specific adapter rather than by a
                // plain JSON call, because its shape depends on the protocol.
                var command = _protocolAdapter.GetStartCommand(jsonCommand);
                var startOptions = command.Argument1;

                if (_settings.IsAliveEnabled)
                {
                    // Disable until next control command from host
                    _debugParticipant = null;
                    var aliveTimeout = _settings.AliveTimeoutMilliseconds;
                    // With alive checks on, the peer now has AliveTimeoutMilliseconds to send
                    // control traffic before the supervisor acts with PeerInactiveError.
                    await _executionLifetimeSupervisor.ResetTimerAsync(aliveTimeout, PeerInactiveError);
                }
                else
                {
                    // With alive checks off, both the outgoing Alive timer and the supervisor
                    // timer stop, so only an explicit stop or job completion can end the session.
                    _aliveTimer.Stop();
                    _executionLifetimeSupervisor.StopTimer();
                }

                // The master job id always comes from the agent settings and replaces any value in
                // the peer's start options.
                startOptions.MasterJobId = _settings.MasterJobId;
                // The Start reply, carrying the request's id, is awaited before the executor is
                // started.
                await _commandExecutor.ExecuteAsync(ExecutorCommandType.Start, new ExecutorCommand { Id = command.Id });
                await _executor.StartAsync(startOptions);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        private Task StopAsync(string jsonCommand)
        {
            // These argument-free commands pass the raw JSON text to ExecuteForwardExceptionAsync
            // instead of reading the command id here.
            return _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.Stop, jsonCommand, () => StopExecutorAsync());
        }

        private Task ResumeAsync(string jsonCommand) =>
            _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.Resume, jsonCommand, () => _executor.ResumeAsync());

        private Task StepIntoAsync(string jsonCommand) =>
            _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.StepInto, jsonCommand, () => _executor.StepIntoAsync());

        private Task StepOverAsync(string jsonCommand) =>
            _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.StepOver, jsonCommand, () => _executor.StepOverAsync());

        private Task StepOutAsync(string jsonCommand) =>
            _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.StepOut, jsonCommand, () => _executor.StepOutAsync());

        private Task BreakAsync(string jsonCommand) =>
            _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.Break, jsonCommand, () => _executor.BreakAsync());

        private async Task CancelSuspendedAsync(string jsonCommand)
        {
            // The command argument is the id of the suspended item to cancel.
            var command = JsonConvert.DeserializeObject<ExecutorCommand<Guid>>(jsonCommand);
            await _commandExecutor.ExecuteForwardExceptionAsync(ExecutorCommandType.CancelSuspended, command?.Id,
                () => _executor.CancelSuspendedAsync(command.Argument1));
        }

        private async Task EvaluateAssignmentExpressionAsync(string jsonCommand)
        {
            // Argument1 and Argument2 are passed to the executor in order as the two strings of
            // the assignment evaluation.
            var command = JsonConvert.DeserializeObject<ExecutorCommand<string, string>>(jsonCommand);
            await _commandExecutor.ExecuteAsync(ExecutorCommandType.EvaluateAssignmentExpression, command.Id,
                () => _executor.EvaluateAssignmentExpressionAsync(command.Argument1, command.Argument2));
        }

        private async Task EvaluateExpressionAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand<string>>(jsonCommand);
            await _commandExecutor.ExecuteAsync(ExecutorCommandType.EvaluateExpression, command.Id, () => _executor.EvaluateExpressionAsync(command.Argument1));
        }

        /// <summary>
        /// Locals are fetched from the executor, converted to their remote form by the data
        /// adapter, then wrapped by the protocol adapter in a command that reuses the request's id.
        /// </summary>
        private async Task GetLocalsAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand>(jsonCommand);
            var result = await _executor.GetLocalsAsync();
            result = _dataAdapter.CreateRemoteLocalsArgs(result);
            command = _protocolAdapter.GetLocalsCommand(command.Id, result);
            await _commandExecutor.ExecuteAsync(ExecutorCommandType.GetLocals, command);
        }

        private async Task GetCallstackAsync(string jsonCommand)
        {
            var command = JsonConvert.DeserializeObject<ExecutorCommand>(jsonCommand);
            await _commandExecutor.ExecuteAsync(ExecutorCommandType.GetCallstack, command.Id, () => _executor.GetCallstackAsync());
        }

        /// <summary>
        /// Wraps a notification argument in a command whose id is the notification index, so the
        /// peer receives the executor's sequence numbers.
        /// </summary>
        private async Task ExecuteNotificationCommandAsync<T>(ExecutorCommandType commandType, int commandId, T argument)
        {
            var command = new ExecutorCommand<T>
            {
                Id = commandId,
                Argument1 = argument,
            };

            await ExecuteNotificationCommandAsync(commandType, command);
        }

        private async Task ExecuteNotificationCommandAsync(ExecutorCommandType commandType, ExecutorCommand command = null)
        {
            // The command is recorded before it is sent, so it stays available for replay even if
            // sending throws.
            _notificationsRecoveryService?.AddNotificationCommand(commandType, command);
            await _commandExecutor.ExecuteAsync(commandType, command);
        }

        /// <summary>
        /// All failures are traced and swallowed, so one bad notification never reaches the
        /// executor code that raised the event.
        /// </summary>
        private async Task Executor_NotificationReceived<T>(object sender, ExecutorNotification<T> notification)
        {
            try
            {
                await ProcessReceivedNotificationAsync(notification);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Unable to process executor notification {ex}");
            }
        }

        private async Task ProcessReceivedNotificationAsync<T>(ExecutorNotification<T> notification)
        {
            // Log, event and start arguments are sent as they are. Track and exception arguments
            // are first converted by the data adapter and then formatted by the protocol adapter.
            // Any other type throws NotSupportedException, which the caller traces.
            switch (notification.Argument)
            {
                case LogReceivedArgs args:
                    await ExecuteNotificationCommandAsync(ExecutorCommandType.LogReceived, notification.Index, args);
                    break;
                case WorkflowEventArgs args:
                    await ExecuteNotificationCommandAsync(ExecutorCommandType.EventReceived, notification.Index, args);
                    break;
                case ExecutionStartedArgs args:
                    await ExecuteNotificationCommandAsync(ExecutorCommandType.ExecutionStarted, notification.Index, args);
                    break;
                case TrackReceivedArgs args:
                    await ExecuteNotificationCommandAsync(ExecutorCommandType.TrackReceived, _protocolAdapter.GetTrackRecordCommand(notification.Index, _dataAdapter.CreateRemoteTrackReceivedArgs(args)));
                    break;
                case ExceptionReceivedArgs args:
                    await ExecuteNotificationCommandAsync(ExecutorCommandType.ExceptionReceived, _protocolAdapter.GetExceptionRecordCommand(notification.Index, _dataAdapter.CreateRemoteExceptionReceivedArgs(args)));
                    break;
                case RunJobResult jobResult:
                    await ProcessExecutionCompletedNotificationAsync(notification, jobResult);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The serialized output is cleared before conversion, so it is not sent to the peer.
        /// Profiling results are uploaded before the completion notification goes out. Upload and
        /// send errors are traced rather than rethrown.
        /// </summary>
        private async Task ProcessExecutionCompletedNotificationAsync<T>(ExecutorNotification<T> notification, RunJobResult jobResult)
        {
            try
            {
                jobResult.SerializedOutput = null;
                await _signalrProfilingService.UploadResults(StartCancellationToken);
                await ExecuteNotificationCommandAsync(ExecutorCommandType.ExecutionCompleted, notification.Index, _dataAdapter.CreateRemoteRunJobResult(jobResult));
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Unable to process execution completed notification {ex}");
            }
            finally
            {
                // The session is stopped only when SuspendedId equals Guid.Empty; a result with
                // any other id leaves the supervisor running. This check runs in finally, so it
                // happens even when the upload or the send failed.
                if (jobResult.SuspendedId == Guid.Empty)
                {
                    await _executionLifetimeSupervisor.StopAsync();
                }
            }
        }
    }
}
