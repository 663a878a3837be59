/*
 * Manages the robot's link to the orchestrator. StartAsync launches a loop that attempts a
 * connection with the locally saved settings whenever the shared state is Pending. ConnectToServer
 * and DisconnectFromServer let callers connect or disconnect explicitly. Every connect and
 * disconnect path holds one AsyncLock, so state changes never interleave. A successful connect
 * builds authentication, a client, a batching log uploader, SignalR, a heartbeat generator and a
 * notification processor, then saves the settings. Failure, disconnect, shutdown end or an
 * unknown-device heartbeat tears these down through DisposeOrchestratorServices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Nito.AsyncEx;
using UiPath.Models.Service;
using UiPath.Oidc.ClientCredentials;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Properties;
using UiPath.Robot.Core.Telemetry;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Interfaces;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Orchestrator.Access;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Core.Utils;
using UiPath.Service.Orchestrator.Clients;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Impl;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Orchestrator.Logging;
using UiPath.Service.Orchestrator.Notifications;
using UiPath.Service.Settings;
using UiPath.Service.Utils;
using UiPath.Shared;
using UiPath.Shared.RequestHandling;
using UiPath.Shared.Threading;

namespace UiPath.Service.Orchestrator
{
    /// <summary>
    ///     Holds the connection to the orchestrator and processes its notifications
    /// </summary>
    public sealed class OrchestratorController : ISingleThreadedHostedService, IOrchestratorController
    {
        /// <summary>
        /// Wait between iterations of the polling loop. It applies after every iteration, whether
        /// or not a connection was attempted.
        /// </summary>
        private static readonly TimeSpan _tryConnectPeriod = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Its token ends the polling loop by way of OperationCanceledException. It also cancels
        /// lock waits in TryConnectToServerAsync and the connect calls inside PerformConnect.
        /// </summary>
        private readonly CancellationTokenSource _cts = new();
        /// <summary>
        /// Serializes connect, disconnect, shutdown-end and unknown-device handling, so only one of
        /// them reads and changes the connection state at a time.
        /// </summary>
        private readonly AsyncLock _lock = new();

        private readonly IExecutionManager _executionManager;
        private readonly IRobotSettings _robotSettings;
        private readonly IPersistenceBlobManager _persistenceBlobManager;
        private readonly IUnattendedSessions _sessions;
        /// <summary>
        /// The constructor expects the injected IOrchestratorState to be an OrchestratorState; with
        /// any other implementation the as cast stores null here.
        /// </summary>
        private readonly OrchestratorState _orchestratorState;
        private readonly IRobotUpdateService _robotUpdateService;
        private readonly IServiceProvider _serviceProvider;
        private readonly FeatureFlags _featureFlags;
        private readonly MediaUploader _mediaUploader;
        private readonly TaskScheduler _scheduler;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Shared by all log uploads in LogHandler. It waits between failed group submissions
        /// within the bounds given here, and is reset after each success and whenever a new logger
        /// is created.
        /// </summary>
        private readonly ExponentialBackoff _exponentialBackoff = new(minDelay: 100, maxDelay: 30000);

        /// <summary>
        /// Created once and handed to each new NotificationProcessor, so it outlives individual
        /// connections.
        /// </summary>
        private CredentialsProxyClient _credentialsProxyClient = new();
        /// <summary>
        /// This field and the four after it belong to the current connection. PerformConnect fills
        /// them and DisposeOrchestratorServices sets them back to null, so they are null while
        /// disconnected.
        /// </summary>
        private IOrchestratorSettings _orchestratorSettings;
        private HeartbeatGenerator _heartbeatGenerator;
        private IMessageBatching _orchestratorLogger;
        private SignalRProvider _signalRProvider;
        private NotificationProcessor _notificationProcessor;
        private IMessageBatchingFactory _messageBatchingFactory;

        public OrchestratorController(IServiceProvider serviceProvider, IExecutionManager executionManager, IRobotSettings robotSettings, IOrchestratorState orchestratorState, IPersistenceBlobManager persistenceBlobManager, IUnattendedSessions sessions, IRobotUpdateService robotUpdateService, IMessageBatchingFactory messageBatchingFactory, MediaUploader mediaUploader, FeatureFlags featureFlags, TaskScheduler scheduler)
        {
            _serviceProvider = serviceProvider;
            _executionManager = executionManager;
            // When execution shutdown ends, the connection is dropped without clearing the saved
            // settings.
            _executionManager.OnShutdownEnd += OnShutdownEnd;
            _robotSettings = robotSettings;
            _orchestratorState = orchestratorState as OrchestratorState;
            _persistenceBlobManager = persistenceBlobManager;
            _sessions = sessions;
            _messageBatchingFactory = messageBatchingFactory;
            _mediaUploader = mediaUploader;
            _scheduler = scheduler;
            _robotUpdateService = robotUpdateService;
            _featureFlags = featureFlags;
            // A single HttpClient is reused by every connection attempt and by the authentication
            // it creates.
            _httpClient = CreateOrchestratorHttpClient();
        }

        /// <summary>
        /// PooledConnectionLifetime caps how long a pooled socket is reused. The infinite Timeout
        /// means the client never cuts off a request by itself; only cancellation tokens end one.
        /// </summary>
        private HttpClient CreateOrchestratorHttpClient()
        {
            var httpHandler = new SocketsHttpHandler
            {
                PooledConnectionLifetime = _featureFlags.UiPathHttpConnectionLifetime
            };
            return new HttpClient(new OrchestratorHttpHandler(httpHandler))
            {
                Timeout = Timeout.InfiniteTimeSpan,
                DefaultRequestHeaders =
                {
                    Accept = { HttpClientExtensions.JsonMediaTypeHeader},
                }
            };
        }

        /// <summary>
        /// The hosting token is ignored: the loop runs on _scheduler and stops only through _cts.
        /// State is set to Pending first, so the first iteration tries to connect before any delay,
        /// and StartAsync returns once the loop is scheduled.
        /// </summary>
        async Task ISingleThreadedHostedService.StartAsync(CancellationToken unused)
        {
            _orchestratorState.SetPending();
            _scheduler.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        // Checked here without the lock and again inside TryConnectToServerAsync,
                        // because an explicit ConnectToServer may change the state in between.
                        if (_orchestratorState.State == ConnectionState.Pending)
                        {
                            await TryConnectToServerAsync();
                        }
                        await Task.Delay(_tryConnectPeriod, _cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation ends the loop for good. Any other error is only traced, and
                        // the loop continues with the next delay.
                        break;
                    }
                    catch (Exception e)
                    {
                        Trace.TraceError($"Polling error: {e}");
                    }
                }
            }).TraceError();
        }

        /// <summary>
        /// The caller must hold _lock. SetConnected runs only after ConnectAsync succeeds and the
        /// settings are saved. If any step throws, the failure is recorded, whatever services were
        /// already built are disposed, and the exception is rethrown.
        /// </summary>
        private async Task PerformConnect(ConnectionInfo connectionInfo)
        {
            if (_orchestratorState.IsConnected())
            {
                throw new NotSupportedException(Resources.Robot_OrchestratorAlreadyConnected);
            }
            connectionInfo.Validate();
            try
            {
                // URL rewriting is installed on the static RobotHttpHandler before any request of
                // this connection is sent.
                RobotHttpHandler.OnRequestRewriteUrl = RewriteUrlHandler.Get(connectionInfo.RewriteUrls);
                using var operation = OpenTelemetryHelpers.StartOperation(OpenTelemetryHelpers.PerformanceActivitySource, "RobotService.ConnectOrchestrator");

                var installationId = _robotUpdateService.InstallationId;
                var machineAuthentication = await CreateMachineAuthentication(_httpClient, connectionInfo, installationId);
                var clientApi = await OrchestratorClientFactory.GetClientAsync(_httpClient, connectionInfo, machineAuthentication, _featureFlags, _cts.Token);
                // Stored before ConnectAsync because SaveLocalSettings reads ConfigurationUrl from
                // these settings.
                _orchestratorSettings = clientApi.Settings;

                await clientApi.ConnectAsync(_cts.Token);
                SaveLocalSettings(connectionInfo);
                _orchestratorState.SetConnected(clientApi);
                operation.StopWithOk();
                // Errors while creating the logger are traced inside CreateLogger rather than
                // failing the connection.
                CreateLogger(clientApi);
                _signalRProvider = new SignalRProvider(_orchestratorSettings, machineAuthentication, connectionInfo.DisableSignalR);
                var serverlessController = _serviceProvider.GetRequiredService<IServerlessController>();

                _heartbeatGenerator = new HeartbeatGenerator(clientApi, _signalRProvider,
                    _orchestratorState, _persistenceBlobManager, _executionManager, _robotUpdateService,
                    _scheduler, serverlessController, _orchestratorSettings, connectionInfo.ServerlessJobId);
                // An unknown-device report from the heartbeat triggers a persistent disconnect
                // under the lock; TraceError observes that task's failure.
                _heartbeatGenerator.DeviceUnknownEvent += (_, __) => OnDeviceUnknown().TraceError();

                _notificationProcessor = new NotificationProcessor(_executionManager, clientApi, _orchestratorLogger,
                    _heartbeatGenerator, _persistenceBlobManager, _sessions, _robotSettings, _credentialsProxyClient, connectionInfo.UnattendedUserToken);
                // Sends an initial heartbeat once every connection service exists.
                _heartbeatGenerator.SubmitHeartbeat();
            }
            catch (Exception e)
            {
                // TryConnectToServerAsync and ConnectToServer both see the rethrown exception; the
                // former marks the failure again and traces it.
                _orchestratorState.MarkFailure(e);
                await DisposeOrchestratorServices();
                throw;
            }
        }

        /// <summary>
        /// A pre-issued token takes priority over client credentials. With neither, the credentials
        /// service stays null and only the machine key is passed on. Client credentials need the
        /// orchestrator to report an identity authority; without one, NotSupportedException is
        /// thrown.
        /// </summary>
        private async Task<MachineAuthentication> CreateMachineAuthentication(HttpClient httpClient, ConnectionInfo connectionInfo, string installationId)
        {
            IClientCredentialsService clientCredentialsService = null;
            if (connectionInfo.UsePreIssuedMachineAccessToken)
            {
                Trace.TraceInformation("Trying to connect to Orchestrator using pre-issued machine access token");
                clientCredentialsService = new PreIsssuedMachineTokenService(connectionInfo.PreIssuedMachineAccessToken);
            }else if (connectionInfo.UseClientCredentials)
            {
                Trace.TraceInformation("Trying to connect to Orchestrator using client credentials");
                var identityServerUrl = await httpClient.GetAuthorityFromOrchestratorUrl(connectionInfo.ServerUrl);
                if (identityServerUrl is null)
                {
                    throw new NotSupportedException(Resources.ClientCredentialNotSupported);
                }
                var clientSecret = connectionInfo.ClientSecret;
                var authority = new Oidc.Authority(identityServerUrl, connectionInfo.MachineKey, clientSecret);
                clientCredentialsService = new ClientCredentialsService(authority, clientSecret);
            }
            else
            {
                Trace.TraceInformation("Trying to connect to Orchestrator using machine key");
            }

            return new MachineAuthentication(connectionInfo.MachineKey, clientCredentialsService, "OrchestratorApiUserAccess", installationId);
        }

        /// <summary>
        /// Called from the polling loop only. It rechecks Pending after acquiring the lock. Invalid
        /// saved settings move the state to a non-persistent Disconnected, which stops further
        /// polling attempts. Errors are recorded and traced but not rethrown, so the loop keeps
        /// running.
        /// </summary>
        private async Task TryConnectToServerAsync()
        {
            using IDisposable _ = await _lock.LockAsync(_cts.Token);

            if (_orchestratorState.State != ConnectionState.Pending)
            {
                return; // Maybe everything was done using ConnectToServer by the time we acquired the lock
            }
            try
            {
                // Here we try to connect with the local settings found in robot.config to Orchestrator
                var connectionInfo = _robotSettings.GetConnectionInfo();
                if (connectionInfo.IsValid())
                {
                    await PerformConnect(connectionInfo);
                }
                else
                {
                    _orchestratorState.SetDisconnected(false);
                }
            }
            catch (Exception e)
            {
                _orchestratorState.MarkFailure(e);
                Trace.TraceError($"ConnectToServer failed, reason: {e.ToString()}");
            }
        }

        /// <summary>
        /// The caller must hold _lock. New jobs are refused for the whole call and accepted again
        /// in the finally block, even on failure. When not connected, only the state changes. When
        /// connected, the method handles running jobs, flushes, optionally clears settings, sets
        /// Disconnected, disposes services, and then notifies the server.
        /// </summary>
        private async Task PerformDisconnectAsync(RunningJobHandling option, bool persistent)
        {
            try
            {
                _executionManager.AcceptNewJobs = false;

                if (_orchestratorState.State != ConnectionState.Connected)
                {
                    // There may be a case in which we have an invalid configuration (cannot connect to orchestrator at startup)
                    // If we called disconnect via tray the AppConfig.RobotSettings should be updated
                    if (_orchestratorState.State == ConnectionState.Pending && persistent)
                    {
                        // A persistent disconnect that arrives while a startup connection is still
                        // pending clears the saved settings, so the polling loop does not keep
                        // using them.
                        ClearLocalSettings();
                    }
                    _orchestratorState.SetDisconnected(persistent);
                    return;
                }

                await _executionManager.HandleRunningJobs(option);

                await FlushAsync(option);

                if (persistent)
                {
                    ClearLocalSettings();
                }

                // Read before the state changes, so the server can still be told about the
                // disconnect afterwards.
                var client = _orchestratorState.Client;

                //even if the Disconnect fails on client side we should still remain disconnected
                _orchestratorState.SetDisconnected(persistent);

                // Services stop before the server is told, so no heartbeat or notification is
                // processed after the state becomes Disconnected.
                await DisposeOrchestratorServices();

                try
                {
                    await client.DisconnectAsync(CancellationToken.None);
                }
                catch (Exception e)
                {
                    e.Trace();
                }
            }
            finally
            {
                _executionManager.AcceptNewJobs = true;
            }
        }

        /// <summary>
        /// The with expression copies the current settings and changes only the connection fields.
        /// The assignment writes the new record back to the robot settings.
        /// </summary>
        private void ClearLocalSettings()
        {
            Trace.TraceWarning("Clearing local settings...");
            _robotSettings.ConnectionSettings = _robotSettings.ConnectionSettings with
            {
                OrchestratorUrl =  "", // we cannot set NULL values
                MachineKey = "",
                ClientSecret = "",
                BaseServiceUrl = null
            };
        }

        /// <summary>
        /// Saves the ConfigurationUrl reported by the orchestrator, not the ServerUrl the caller
        /// passed. The next startup attempt in TryConnectToServerAsync reads these values. It
        /// requires _orchestratorSettings to be set, so it must run after clientApi.Settings is
        /// stored.
        /// </summary>
        private void SaveLocalSettings(ConnectionInfo connectionInfo)
        {
            _robotSettings.ConnectionSettings = _robotSettings.ConnectionSettings with
            {
                OrchestratorUrl = _orchestratorSettings.ConfigurationUrl,
                MachineKey = connectionInfo.MachineKey,
                ClientSecret = connectionInfo.ClientSecret,
                BaseServiceUrl = connectionInfo.BaseServiceUrl
            };
        }

        private void CreateLogger(IOrchestratorClient client)
        {
            try
            {
                // A new connection starts uploading without the delay left over from earlier
                // failures.
                _exponentialBackoff.Reset();
                _orchestratorLogger = _messageBatchingFactory.Create(_orchestratorSettings.PersistentLogSettings,
                    args => LogHandler(args, client));
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        /// <summary>
        /// Logs are sent once per robot key, and only successful groups go into Consumed. Example:
        /// 3 messages for key A and 2 for key B; A succeeds and B throws. Consumed then holds the 3
        /// A messages, a backoff delay follows, and the 2 B messages are left out.
        /// </summary>
        private async Task LogHandler(MessageBatchArguments args, IOrchestratorClient client)
        {
            var consumed = new List<LogData>();
            // so for each key, the underlying implementation can reuse the sam TCP/HTTPS connection
            // and maybe execute the requests interleaved
            // also, if one call fails, the others are not affected
            foreach (var group in args.Batch.GroupBy(m => m.RobotKey))
            {
                try
                {
                    await client.SubmitLogsAsync(from log in @group select log.Message, group.Key, args.Token);
                    consumed.AddRange(group);
                    _exponentialBackoff.Reset();
                }
                catch (Exception e)
                {
                    e.Trace();
                    // The delay happens inside the loop, so any later groups in the same batch
                    // wait after a failure.
                    await _exponentialBackoff.Delay(args.Token);
                }
            }
            args.Consumed = consumed;
        }

        /// <summary>
        /// Stops notifications first, then the heartbeat, SignalR and the logger. Each service is
        /// nulled after disposal, so repeated calls and partly built sets from a failed connect are
        /// handled. One try covers every step: an exception skips the remaining disposals and is
        /// only traced.
        /// </summary>
        private async Task DisposeOrchestratorServices()
        {
            _orchestratorSettings = null;
            try
            {
                if (_notificationProcessor != null)
                {
                    _notificationProcessor.Dispose();
                    _notificationProcessor = null;
                }

                if (_heartbeatGenerator != null)
                {
                    await _heartbeatGenerator.StopAsync(false);
                    _heartbeatGenerator = null;
                }

                if (_signalRProvider != null)
                {
                    await _signalRProvider.DisposeAsync();
                    _signalRProvider = null;
                }

                if (_orchestratorLogger != null)
                {
                    await _orchestratorLogger.DisposeAsync();
                    _orchestratorLogger = null;
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        public async Task ConnectToServer(ConnectionInfo connectionInfo, CancellationToken ct)
        {
            // Checked before waiting for the lock, so invalid input fails immediately.
            connectionInfo.Validate();

            using IDisposable _ = await _lock.LockAsync(ct);

            if (_orchestratorState.IsConnected())
            {
                if (connectionInfo.IsTheSameAs(_robotSettings.GetConnectionInfo()))
                {
                    // throwing will result in a differnet behaviour for the same request
                    // - first attempt should trigger a ConnectionAttemptFailed dialog
                    // - similar and subsequent attempts should not be notified. Returning here is the easiest
                    return;
                }
                throw new NotSupportedException(Resources.Robot_OrchestratorAlreadyConnected);
            }

            // Connecting is refused while the execution manager still lists any job.
            if (_executionManager.GetAllJobs().Any())
            {
                throw new NotSupportedException(Resources.Robot_ConnectToOrchestratorWhileJobRunning);
            }
            // The polling loop acts only in Pending; the state is set to non-persistent
            // Disconnected before this connection attempt.
            _orchestratorState.SetDisconnected(false);
            await PerformConnect(connectionInfo);
        }

        /// <summary>
        /// A persistent disconnect clears the saved settings, so later startups do not reconnect
        /// automatically.
        /// </summary>
        public async Task DisconnectFromServer(RunningJobHandling jobHandling, CancellationToken ct)
        {
            using IDisposable _ = await _lock.LockAsync(ct);
            await PerformDisconnectAsync(option: jobHandling, persistent: true);
        }

        private async Task OnShutdownEnd(object sender, ShutdownEventArgs args)
        {
            using IDisposable _ = await _lock.LockAsync();
            // Non-persistent with running jobs discarded: the saved settings stay, so the next
            // start can reconnect. The lock is awaited without a token.
            await PerformDisconnectAsync(RunningJobHandling.Discard, false);
        }

        /// <summary>
        ///  Performs the following actions:
        /// - stops the heartbeat generator
        /// - flushes the logs it the job has been stopped forcibly
        /// - stops the media uploader
        /// </summary>
        private async Task FlushAsync(RunningJobHandling option)
        {
            try
            {
                // Example: Discard outside a serverless context gives flushing false. Logs are not
                // flushed, and the media uploader receives true. Kill gives the opposite.
                var flushing = option == RunningJobHandling.Kill || _featureFlags.UiPathServerlessContext;
                if (_heartbeatGenerator != null)
                {
                    // Stops the heartbeat with true here, whereas DisposeOrchestratorServices
                    // later stops it with false.
                    await _heartbeatGenerator.StopAsync(true);
                }

                if (flushing)
                {
                    await FlushLogs();
                }

                await _mediaUploader.Flush(!flushing);
            }
            catch (Exception e)
            {
                // Errors are traced so the disconnect continues with the client disconnect and
                // service disposal.
                e.Trace();
            }
        }

        /// <summary>
        /// Runs from the heartbeat event, where no caller awaits the result. It performs a
        /// persistent disconnect that discards jobs and clears the saved settings, and failures are
        /// only traced as warnings.
        /// </summary>
        private async Task OnDeviceUnknown()
        {
            using IDisposable _ = await _lock.LockAsync();
            try
            {
                await PerformDisconnectAsync(option: RunningJobHandling.Discard, persistent: true);
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"{nameof(OnDeviceUnknown)}: {e.ToString()}");
            }
        }

        /// <summary>
        /// FlushAsync calls this before PerformDisconnectAsync sets Disconnected, so the connected
        /// check passes there.
        /// </summary>
        public async Task FlushLogs(CancellationToken ct = default)
        {
            if (!_orchestratorState.IsConnected())
            {
                throw new NotSupportedException(Resources.OrchestratorController_FlushLogsNotConnected);
            }

            await _orchestratorLogger.Flush(ct);
        }

        /// <summary>
        /// Does nothing. The polling loop is not cancelled here, and disconnecting on shutdown
        /// happens through OnShutdownEnd instead.
        /// </summary>
        Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
