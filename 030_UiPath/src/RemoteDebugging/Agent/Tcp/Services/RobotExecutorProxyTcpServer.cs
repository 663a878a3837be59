/*
 * Serves a remote debug client over TCP by passing its calls on to the local executor and sending
 * executor events back. ConnectAsync checks the password and the protocol version before it sets
 * _connected, and client operations go through ConnectedExecutor, which refuses them until that is
 * done. StartAsync queues StartExecutionAsync, which, under _startLockAsync, claims the single
 * _studioCallback slot or refuses the new requester as busy. Executor events are forwarded to that
 * callback, some after _dataAdapter converts them. Completion, under the same lock, notifies the
 * callback, clears it and cleans up project setup. _executor, _dataAdapter, _projectSetupService
 * and the cancellation helpers come from the base class.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Shared.Threading;

using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.Tcp.Models;
using UiPath.Executor.Debugger.Client.Tcp.Services;

using UiPath.NuGet;
using UiPath.Service.Api;

using UiPath.RemoteDebugging.Agent.Services;
using UiPath.RemoteDebugging.Agent.Tcp.Services;
using UiPath.RemoteDebugging.Agent.LocalizationResources;

namespace UiPath.RemoteDebugging.Agent.Tcp.Services
{
    public class RobotExecutorProxyTcpServer : RobotExecutorProxyClient, IRobotExecutorProxyTcpServer
    {
        /// <summary>
        /// A count of one serializes StartExecutionAsync and completion handling, so a completion
        /// cannot clear the callback while a start is claiming it.
        /// </summary>
        private readonly SemaphoreSlim _startLockAsync = new(1);
        /// <summary>
        /// Non-null while an execution owns the agent. It is set in StartExecutionAsync and cleared
        /// on completion, on cancellation after claiming, or on a failed start.
        /// </summary>
        private IRemoteExecutorProxyCallback? _studioCallback;
        /// <summary>
        /// Kept from the most recent StartAsync, even one later refused as busy, so
        /// GetProfilingResultsAsync can find the profiling output folder.
        /// </summary>
        private ExecutionStartOptions? _startOptions;
        private readonly ITcpSettingsService? _settingsService;
        private readonly IFileSystem _fileSystem;
        private readonly IDebugProtocolVersionChecker _debugProtocolVersionChecker;
        private readonly ICallbackFactory _callbackFactory;
        /// <summary>
        /// Reset at the start of every ConnectAsync, so a failed attempt also locks out the session
        /// that was connected before it.
        /// </summary>
        private bool _connected;

        /// <summary>
        /// The only protocol version this server offers to negotiation.
        /// </summary>
        public static readonly string[] ProtocolVersions = { "2.0.0" };

        public RobotExecutorProxyTcpServer(IRobotExecutorProxy executor, IProjectSetupService projectSetupService, IDebugDataAdapter dataAdaptor, ITcpSettingsService settingsService, IFileSystem fileSystem, IDebugProtocolVersionChecker debugProtocolVersionChecker, ICallbackFactory callbackFactory)
            : base(executor, projectSetupService, dataAdaptor)
        {
            _settingsService = settingsService;
            _fileSystem = fileSystem;
            _debugProtocolVersionChecker = debugProtocolVersionChecker;
            _callbackFactory = callbackFactory;

            // _studioCallback is read when the event fires, not when the handler is attached, so
            // setup receives whichever callback StartExecutionAsync has claimed.
            _executor.ExecutionStarting += (_, o) => SetupProjectAsync(o, _studioCallback);

            _executor.TrackReceived += LocalExecutorProxy_TrackReceived;
            _executor.LogReceived += LocalExecutorProxy_LogReceived;
            _executor.ExceptionReceived += LocalExecutorProxy_ExceptionReceived;
            _executor.EventReceived += Executor_EventReceived;
            _executor.ExecutionStarted += LocalExecutorProxy_ExecutionStarted;
            _executor.ExecutionCompleted += LocalExecutorProxy_ExecutionCompleted;
        }

        public async Task<DebugParticipant> ConnectAsync(TcpDebugOptions debugOptions)
        {
            // Until this connection passes the checks, no operation runs.
            _connected = false;

            // Runs before the checks, so the culture is applied even when the connection is then
            // refused.
            SetCulture(debugOptions.Culture);

            // Null and empty compare equal: with no password configured, a client sending none or
            // an empty one is accepted.
            if ((debugOptions.Password ?? string.Empty) != (_settingsService!.Password ?? string.Empty))
            {
                throw new System.Security.Authentication.AuthenticationException(strings.Agent_IncorrectPassword);
            }

            // Null means the client's versions and ProtocolVersions have no compatible version.
            var version = _debugProtocolVersionChecker.GetCompatibleVersion(ProtocolVersions, debugOptions.SupportedProtocolVersions);

            if (version is null)
            {
                throw new InvalidOperationException(strings.Agent_IncompatibleProtocolVersions);
            }

            // A fresh token per accepted connection, so a cancellation from an earlier session does
            // not stop the new one.
            GenerateCancellationToken();
            _connected = true;

            return DebugParticipant.Create(version);
        }

        /// <summary>Refuses every operation unless the last connection passed the checks.</summary>
        private IRobotExecutorProxy ConnectedExecutor =>
            _connected ? _executor : throw new System.Security.Authentication.AuthenticationException(strings.Agent_IncorrectPassword);

        #region LocalExecutorProxy

        public Task BreakAsync() => ConnectedExecutor.BreakAsync();

        public Task CancelSuspendedAsync(Guid persistenceId) => ConnectedExecutor.CancelSuspendedAsync(persistenceId);

        public Task ContinueAsync(Activities.Contracts.ErrorAction errorAction) => ConnectedExecutor.ContinueAsync(errorAction);

        public Task<ExpressionResult> EvaluateAssignmentExpressionAsync(string toExpression, string fromExpression, CancellationToken cancellationToken = default) => ConnectedExecutor.EvaluateAssignmentExpressionAsync(toExpression, fromExpression, cancellationToken);

        public Task<ExpressionResult> EvaluateExpressionAsync(string expression, CancellationToken cancellationToken = default) => ConnectedExecutor.EvaluateExpressionAsync(expression, cancellationToken);

        public async Task<LocalsArgs> GetLocalsAsync(CancellationToken cancellationToken = default)
        {
            var localsArgs = await ConnectedExecutor.GetLocalsAsync(cancellationToken);
            // The executor's locals are converted by the data adapter before they go back to the
            // client.
            return _dataAdapter.CreateRemoteLocalsArgs(localsArgs);
        }

        public Task<IReadOnlyCollection<Executor.Debugger.Client.CallStack.Models.ExecutionLocationDetails>> GetCallstackAsync(CancellationToken cancellationToken = default) => ConnectedExecutor.GetCallstackAsync(cancellationToken);

        public Task SetBreakpointsAsync(ReadOnlyDictionary<string, IEnumerable<Studio.Plugin.Workflow.Debugger.Breakpoints.Models.Breakpoint>> breakpointsDictionary) => ConnectedExecutor.SetBreakpointsAsync(breakpointsDictionary);

        public Task SetPauseRuleAsync(PauseRule pauseRule)
        {
            // The client's pause rule is converted to its local form before the executor sees it.
            pauseRule = _dataAdapter.CreateLocalPauseRule(pauseRule);

            return ConnectedExecutor.SetPauseRuleAsync(pauseRule);
        }

        public Task<bool> StartAsync(ExecutionStartOptions startOptions)
        {
            // The property is read only for its exception when no connection has passed the
            // checks.
            _ = ConnectedExecutor;
            _startOptions = startOptions;

            // This method is expected to return right away.
            Task.Factory.StartNew(async () => await StartExecutionAsync(startOptions)).DoNotAwait();

            return Task.FromResult(true);
        }

        public Task StepIntoAsync() => ConnectedExecutor.StepIntoAsync();

        public Task StepOutAsync() => ConnectedExecutor.StepOutAsync();

        public Task StepOverAsync() => ConnectedExecutor.StepOverAsync();

        public Task StopAsync()
        {
            _ = ConnectedExecutor;
            return StopExecutorAsync();
        }

        public Task ResumeAsync() => ConnectedExecutor.ResumeAsync();

        public Task SetSlowSteppingAsync(bool value) => ConnectedExecutor.SetSlowSteppingAsync(value);

        /// <summary>
        /// Returns the first .uistat file in the profiling output folder, opened for reading; if
        /// several exist, the first one GetFiles lists is used. It returns null when profiling
        /// collection is off, the path is empty or missing, or no such file exists.
        /// </summary>
        public Task<Stream?> GetProfilingResultsAsync(CancellationToken cancellationToken = default)
        {
            _ = ConnectedExecutor;
            var collectProfilingData = _startOptions?.JobModel?.ProfilingOptions?.ProfilingCollectionOptions?.CollectProfilingData == true;

            /*
             * If this agent has profiling enabled, we must make sure we return the profiling data to the client.
             */
            if (collectProfilingData)
            {
                var profilingPath = _startOptions?.JobModel?.ProfilingOptions?.ProfilingOutputOptions?.ProfilingOutputPath;

                if (!string.IsNullOrEmpty(profilingPath) && _fileSystem.Directory.Exists(profilingPath))
                {
                    var uiStatFilePath = _fileSystem.Directory.GetFiles(profilingPath!, "*.uistat").FirstOrDefault();

                    if (uiStatFilePath != null)
                    {
                        return Task.FromResult((Stream?)_fileSystem.File.OpenRead(uiStatFilePath));
                    }
                }
            }

            return Task.FromResult<Stream?>(null);
        }

        #endregion LocalExecutorProxy

        #region Local Implementation

        /// <summary>
        /// Claims the agent for one execution and starts it, returning true also when cancellation
        /// made the start unnecessary. The lock is held for the whole method, so only one start or
        /// completion runs at a time.
        /// </summary>
        private async Task<bool> StartExecutionAsync(ExecutionStartOptions startOptions)
        {
            IRemoteExecutorProxyCallback? studioCallback = null;

            try
            {
                await _startLockAsync.WaitAsync();

                // The token is regenerated on each accepted connection, so this sees only
                // cancellation within the current session.
                if (IsCancellationRequested())
                {
                    return true; // Already handled
                }

                // The callback is built before the busy check, so a refusal can still be delivered
                // to the client that asked.
                studioCallback = _callbackFactory.GetCallback<ExecutionStartOptions, IRemoteExecutorProxyCallback>(startOptions);

                // Busy: the new requester gets a forced completion carrying Agent_Busy, and the
                // running execution keeps its callback.
                if (_studioCallback is not null)
                {
                    await ForceExecutionCompletedAsync(new InvalidOperationException(strings.Agent_Busy), studioCallback);
                    return false;
                }

                _studioCallback = studioCallback;

                // Cancellation that came in after the slot was claimed releases the slot again, so
                // later starts are not refused as busy.
                if (IsCancellationRequested())
                {
                    _studioCallback = null;
                    return true; // Already handled
                }

                // The executor receives the slim form of the options; the full form stays in
                // _startOptions.
                await _executor.StartAsync(startOptions.ToSlim());

                return true;
            }
            catch (Exception ex)
            {
                // Start failures reach the client as a fatal log entry attributed to the executor.
                var logEntry = new LogReceivedArgs(UiPath.Models.LogLevel.FatalError, ex.Message)
                {
                    LogSourceType = LogSourceType.Executor
                };

                try
                {
                    await _executor.LogAsync(logEntry);
                }
                finally
                {
                    // A start that failed after claiming the callback gets no completion event, so the
                    // callback is released here.
                    if (studioCallback is not null && ReferenceEquals(_studioCallback, studioCallback))
                    {
                        _studioCallback = null;
                    }
                }

                return false;
            }
            finally
            {
                // Runs on every path, including the early returns, so the agent does not stay
                // locked.
                _startLockAsync.Release();
            }
        }

        /// <summary>
        /// Errors while notifying the client are only traced, so a client that fails here cannot
        /// break the start path.
        /// </summary>
        private static async Task ForceExecutionCompletedAsync(Exception exception, IRemoteExecutorProxyCallback studioCallback)
        {
            if (studioCallback == null)
            {
                return;
            }

            try
            {
                var notification = ExecutorNotificationFactory.CreateForcedExecutionCompletedNotification(exception);
                await studioCallback.OnExecutionCompleted(notification);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// The handlers from here to the end forward to whichever callback is stored when the event
        /// fires; track, exception and completion data are first converted by the data adapter.
        /// </summary>
        private Task LocalExecutorProxy_LogReceived(object? sender, ExecutorNotification<LogReceivedArgs> e) => _studioCallback!.OnLogReceived(e);

        private Task Executor_EventReceived(object? sender, ExecutorNotification<WorkflowEventArgs> e) => _studioCallback!.OnEventReceived(e);

        private Task LocalExecutorProxy_TrackReceived(object? sender, ExecutorNotification<TrackReceivedArgs> e)
        {
            e.Argument = _dataAdapter.CreateRemoteTrackReceivedArgs(e.Argument!);
            return _studioCallback!.OnTrackReceived(e);
        }

        private Task LocalExecutorProxy_ExceptionReceived(object? sender, ExecutorNotification<ExceptionReceivedArgs> e)
        {
            e.Argument = _dataAdapter.CreateRemoteExceptionReceivedArgs(e.Argument!);
            return _studioCallback!.OnExceptionReceived(e);
        }

        private Task LocalExecutorProxy_ExecutionStarted(object? sender, ExecutorNotification<ExecutionStartedArgs> e) => _studioCallback!.OnExecutionStarted(e);

        /// <summary>
        /// Waits on the start lock so completion cannot interleave with a start still in progress.
        /// </summary>
        private async Task LocalExecutorProxy_ExecutionCompleted(object? sender, ExecutorNotification<RunJobResult> e)
        {
            try
            {
                await _startLockAsync.WaitAsync();

                // A null Argument throws here; the catch traces it, and the finally block still
                // frees the agent.
                Console.WriteLine($"Job finished with status {e.Argument!.Status} {e.Argument.Exception}");
                Trace.TraceInformation($"Job finished ({e.Argument!.Status} {e.Argument.Exception})");
                e.Argument = _dataAdapter.CreateRemoteRunJobResult(e.Argument);

                await _studioCallback!.OnExecutionCompleted(e);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Unable to process executor notification {ex}");
            }
            finally
            {
                // Always runs, so the agent becomes free and project setup is cleaned up even when
                // notifying the client fails.
                _studioCallback = null;
                _projectSetupService.Cleanup();
                _startLockAsync.Release();
            }
        }

        #endregion Local Implementation
    }
}
