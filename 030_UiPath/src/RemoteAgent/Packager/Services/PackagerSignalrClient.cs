/*
 * Runs one packaging job driven over a SignalR debug hub, with TRACE defined so this file's Trace
 * calls are compiled in. ExecuteAsync connects, creates the protocol participant, sends an Alive
 * at once and then on a repeating timer, and waits until the lifetime supervisor finishes. Hub
 * commands come in through OnExecuteCommandAsync, and each one resets or stops the supervisor's
 * timeout. Executor events return through Executor_NotificationReceived and are sent to the hub as
 * Set* commands. The completion event stores the result that ExecuteAsync returns, then stops the
 * supervisor. ExecuteAsync must set _settings before any command is handled.
 */
#define TRACE
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.OrchestratorSignalrHub.Client.Models;
using UiPath.OrchestratorSignalrHub.Client.Services;
using UiPath.RemoteAgent.Executor.Signalr.Services;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.RemoteAgent.Services;
using UiPath.RemoteDebugging.Agent.SignalR;
using UiPath.Shared;

namespace UiPath.RemoteAgent.Packager.Services;

public class PackagerSignalrClient : ExecutorProxyClient, IPackagerProxyClient, IDebugHubClient
{
    private const string PeerInactiveError = "Peer inactive timeout.";
    private readonly Timer _aliveTimer;
    private PackJobResult _jobResult;
    private SignalrPackagerSettings _settings;
    private Participant _participant;
    private readonly AgentExecutionLifetimeSupervisor _executionLifetimeSupervisor;
    private readonly IPackagerExecutorProxy _executor;
    private readonly ISignalrCommandExecutor _commandExecutor;
    private readonly IDebugHubConnection _hubConnection;

    public PackagerSignalrClient(IPackagerExecutorProxy executor,
        IPackagerWebProjectSetupService projectSetupService,
        ISignalrCommandExecutor signalrCommandExecutor,
        IDebugHubConnection hubConnection)
        : base(executor, projectSetupService)
    {
        _executor = executor;
        _commandExecutor = signalrCommandExecutor;
        _hubConnection = hubConnection;
        // Registers this instance as the hub's callback target, so hub events arrive at
        // OnDisconnectedAsync and OnExecuteCommandAsync.
        _hubConnection.HubClient = this;
        _executionLifetimeSupervisor = new AgentExecutionLifetimeSupervisor(StopExecutorAsync);
        // AutoReset makes Elapsed fire repeatedly. The Interval is set only in ExecuteAsync, just
        // before Start.
        _aliveTimer = new Timer { AutoReset = true };
        _aliveTimer.Elapsed += AliveTimer_Elapsed;
        // One generic handler serves all three events. The argument's runtime type decides the
        // branch in ProcessReceivedNotificationAsync.
        _executor.LogReceived += Executor_NotificationReceived<LogReceivedArgs>;
        _executor.ExecutionStarted += Executor_NotificationReceived<ExecutionStartedArgs>;
        _executor.ExecutionCompleted += Executor_NotificationReceived<PackJobResult>;
    }

    public async Task<PackJobResult> ExecuteAsync(PackagerOptions options)
    {
        _settings = new SignalrPackagerSettings(options);

        GenerateCancellationToken();
        SetCulture(_settings.Culture);
        await _hubConnection.ConnectAsync(_settings.HubUrl);

        // Called after connecting. It turns off the connection's command splitting and fixes the
        // participant that Alive commands carry.
        SetProtocolVersion(_settings.ProtocolVersion);

        // Sets the start-execution timeout before the first Alive goes out, so the wait for a
        // Start command is bounded from here.
        await _executionLifetimeSupervisor.ResetTimerAsync(_settings.StartExecutionTimeoutMilliseconds,
            "Peer not available");

        // The first Alive goes out immediately. The timer then repeats it every
        // AliveIntervalMilliseconds.
        await SendAliveAsync();
        _aliveTimer.Interval = _settings.AliveIntervalMilliseconds;
        _aliveTimer.Start();

        Trace.TraceInformation("Agent ready and waiting for commands");

        // Waits until the supervisor stops. _jobResult stays null if no completion notification
        // arrived before then.
        await _executionLifetimeSupervisor.StartAsync();

        return _jobResult;
    }

    internal void SetProtocolVersion(Version protocolVersion)
    {
        try
        {
            _hubConnection.UseCommandSplitting = false;
            _participant = Participant.Create(protocolVersion);
        }
        catch (Exception ex)
        {
            Trace.TraceError($"Could not create needed protocol {ex}");
            // Rethrown so ExecuteAsync fails instead of running without a participant.
            throw;
        }
    }

    public async Task OnDisconnectedAsync(Exception exception)
    {
        exception.Trace();
        await _executionLifetimeSupervisor.ResetTimerAsync(exception);
    }

    public Task OnExecuteCommandAsync(string commandName, string jsonCommand)
    {
        try
        {
            // The return value is ignored. A name that does not parse leaves commandType at
            // default(PackagerSignalrCommandType), which is then dispatched like a parsed value.
            Enum.TryParse(commandName, out PackagerSignalrCommandType commandType);
            switch (commandType)
            {
                case PackagerSignalrCommandType.Start:
                    return StartAsync(jsonCommand);

                case PackagerSignalrCommandType.Stop:
                    return StopAsync(jsonCommand);

                case PackagerSignalrCommandType.Alive:
                    // A peer Alive extends the timeout only when keep-alive is enabled. Otherwise
                    // it is ignored.
                    return _settings.IsAliveEnabled
                        ? _executionLifetimeSupervisor.ResetTimerAsync(PeerInactiveError)
                        : Task.CompletedTask;

                // A non-empty payload reports a dropped connection, so the timeout restarts and
                // the peer has time to return. An empty payload means the peer closed on purpose,
                // so the supervisor stops at once.
                case PackagerSignalrCommandType.PeerDisconnected:
                    if (!string.IsNullOrWhiteSpace(jsonCommand))
                    {
                        Trace.TraceWarning("Peer hub connection dropped - " + jsonCommand);
                        return _executionLifetimeSupervisor.ResetTimerAsync("Peer connection dropped");
                    }

                    Trace.WriteLine("Peer closed its hub connection");
                    return _executionLifetimeSupervisor.StopAsync();

                default:
                    throw new NotSupportedException($"Command {commandType} not supported");
            }
        }
        catch (Exception ex)
        {
            // Every failure, including the NotSupportedException above, is traced here and not
            // returned to the hub.
            ex.Trace("RobotExecutorSignalrClient - command " + commandName);
        }

        return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // The timer and supervisor are released only on explicit disposal, after the base class
        // has cleaned up.
        if (disposing)
        {
            _aliveTimer.Dispose();
            _executionLifetimeSupervisor.Dispose();
        }
    }

    /// <summary>
    /// This is async void because it is an event handler. SendAliveAsync catches everything, so no
    /// exception escapes onto the timer thread.
    /// </summary>
    private async void AliveTimer_Elapsed(object sender, ElapsedEventArgs e) =>
        await SendAliveAsync();

    private async Task SendAliveAsync()
    {
        try
        {
            // _participant is null after StartAsync runs with keep-alive enabled, so later Alives
            // carry a null argument.
            var command = new ExecutorCommand<Participant>() { Argument1 = _participant };
            await _commandExecutor.ExecuteAsync(PackagerSignalrCommandType.Alive.ToString(), command);
        }
        catch (Exception ex)
        {
            ex.Trace();
        }
    }

    private async Task StartAsync(string jsonCommand)
    {
        try
        {
            var command = Newtonsoft.Json.JsonConvert.DeserializeObject<ExecutorCommand<StartPackagerOptions>>(jsonCommand);
            var startOptions = command.Argument1;

            // With keep-alive on, the start timeout is replaced by the alive timeout. Otherwise
            // both the outgoing Alives and the supervisor timer are stopped.
            if (_settings.IsAliveEnabled)
            {
                _participant = null;
                var aliveTimeout = _settings.AliveTimeoutMilliseconds;
                await _executionLifetimeSupervisor.ResetTimerAsync(aliveTimeout,
                    PeerInactiveError);
            }
            else
            {
                _aliveTimer.Stop();
                _executionLifetimeSupervisor.StopTimer();
            }

            // The MasterJobId from local settings overrides any value sent in the command.
            startOptions.MasterJobId = _settings.MasterJobId;
            // The Start is acknowledged with the incoming command Id before project setup and
            // executor start.
            await _commandExecutor.ExecuteAsync(PackagerSignalrCommandType.Start.ToString(),
                new ExecutorCommand { Id = command.Id });

            await SetupProjectAsync(startOptions);

            await _executor.StartAsync(startOptions, StartCancellationToken);
        }
        catch (Exception ex)
        {
            // On any failure the executor is stopped and the error traced. Nothing is rethrown to
            // the hub.
            await _executor.StopAsync();
            ex.Trace();
        }
    }

    private Task StopAsync(string jsonCommand)
    {
        // The incoming Stop is handled through the command executor's forwarding path, with
        // StopExecutorAsync(null) as the action.
        return _commandExecutor.ExecuteForwardExceptionAsync(PackagerSignalrCommandType.Stop.ToString(), jsonCommand,
            () => StopExecutorAsync(null));
    }

    private Task ExecuteNotificationCommandAsync<T>(PackagerSignalrCommandType commandType, int commandId, T argument)
    {
        var command = new ExecutorCommand<T> { Id = commandId, Argument1 = argument };
        return ExecuteNotificationCommandAsync(commandType, command);
    }

    private Task ExecuteNotificationCommandAsync(PackagerSignalrCommandType commandType,
        ExecutorCommand command = null)
    {
        return ExecuteNotificationCommandAsync(commandType.ToString(), command);
    }

    private async Task ExecuteNotificationCommandAsync(string commandName, ExecutorCommand command = null) =>
        await _commandExecutor.ExecuteAsync(commandName, command);

    private async Task Executor_NotificationReceived<T>(object sender,
        ExecutorNotification<T> notification)
    {
        // Errors are traced here so that a failed send never reaches the executor's event raising.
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
        // The branch is chosen by the argument's runtime type, not by T.
        switch (notification.Argument)
        {
            case LogReceivedArgs logMessageArgs:
                logMessageArgs.TraceMessage();
                await ExecuteNotificationCommandAsync(PackagerSignalrCommandType.SetLogMessage, notification.Index,
                    logMessageArgs);
                break;

            case ExecutionStartedArgs executionStartedArgs:
                await ExecuteNotificationCommandAsync(PackagerSignalrCommandType.SetExecutionStarted,
                    notification.Index, executionStartedArgs);
                break;
            
            case PackJobResult jobResult:
                await ProcessExecutionCompletedNotificationAsync(notification, jobResult);
                break;

            default:
                throw new NotSupportedException($"Notification {typeof(T).Name} not supported");
        }
    }

    private async Task ProcessExecutionCompletedNotificationAsync<T>(ExecutorNotification<T> notification,
        PackJobResult jobResult)
    {
        try
        {
            // The result is stored before forwarding, so ExecuteAsync still returns it if the send
            // fails.
            _jobResult = jobResult;
            await ExecuteNotificationCommandAsync(PackagerSignalrCommandType.SetExecutionCompleted,
                notification.Index, jobResult);
        }
        catch (Exception ex)
        {
            Trace.TraceError($"Unable to process execution completed notification {ex}");
        }
        finally
        {
            // Runs even when forwarding fails, so ExecuteAsync is always released once completion
            // is reported.
            await _executionLifetimeSupervisor.StopAsync();
        }
    }
}
