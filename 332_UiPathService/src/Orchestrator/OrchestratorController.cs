/*
 * Keeps the robot service connected to an Orchestrator server. A background loop on the injected
 * scheduler tries to connect every 30 seconds while the state is NotConnected, using the saved
 * connection settings. A connect builds machine authentication, obtains a client and saves the
 * settings, then wires a batched log sink, a SignalR provider, a heartbeat generator and a
 * notification processor around that one client. Disconnects come from an explicit request, the
 * end of execution-manager shutdown, or a device-unknown heartbeat event. Each disconnect stops
 * job intake, settles running jobs, flushes heartbeats, logs and media, and disposes the
 * per-connection services. All connect and disconnect paths serialize on one async lock, and
 * connection state lives in the shared OrchestratorState.
 */
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using UiPath.Oidc.ClientCredentials;
using UiPath.Robot.Core;
using UiPath.Robot.Core.Telemetry;
using UiPath.Service.Api;
using UiPath.Service.Core;
using UiPath.Service.Core.CredentialsProxy;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Orchestrator.Access;
using UiPath.Service.Core.Persistence;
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
using UiPath.UpdateService.Client.Api;
using UiPath.Models.Service;
using System.Linq;
using Nito.AsyncEx;
using UiPath.Robot.Core.Properties;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using static UiPath.Service.Utils.ServiceUtils;
using UiPath.Oidc;
using UiPath.Service.Core.Utils;
using UiPath.Service.Api.Configuration;
using UiPath.OpenTelemetry;
using static UiPath.Shared.Threading.TaskSchedulerExtensions;
using UiPath.Service.Core.Telemetry;

namespace UiPath.Service.Orchestrator
{
	public sealed partial class OrchestratorController : ISingleThreadedHostedService, IOrchestratorController
	{
		private readonly CredentialsProxyClient _credentialsProxyClient = new CredentialsProxyClient();
		/// <summary>
		/// Its token governs the poll delay, the lock wait in TryConnectToServerAsync, and client
		/// creation and connection; cancelling it ends the polling loop.
		/// </summary>
		private readonly CancellationTokenSource _cts = new CancellationTokenSource();
		/// <summary>
		/// Nito's AsyncLock is not reentrant, so PerformConnect and PerformDisconnectAsync are only
		/// ever called by code that already holds it, never by code that takes it again.
		/// </summary>
		private readonly AsyncLock _lock = new AsyncLock();
		/// <summary>
		/// Shared by every log submission: each failed send waits on it, and each success or new
		/// logger resets it.
		/// </summary>
		private readonly ExponentialBackoff _exponentialBackoff = new ExponentialBackoff(100, 30000);

		private readonly IServiceProvider _serviceProvider;
		private readonly IExecutionManager _executionManager;
		private readonly IRobotSettings _robotSettings;
		private readonly OrchestratorState _orchestratorState;
		private readonly IPersistenceBlobManager _persistenceBlobManager;
		private readonly IUnattendedSessions _sessions;
		private readonly IMessageBatchingFactory _messageBatchingFactory;
		private readonly MediaUploader _mediaUploader;
		private readonly TaskScheduler _scheduler;
		private readonly RobotServiceTelemetry _robotServiceTelemetry;
		private readonly IRobotUpdateService _robotUpdateService;
		private readonly IEnvironment _environment;
		private readonly HttpClient _httpClient;

		/// <summary>
		/// Per-connection objects, assigned in PerformConnect and set back to null by
		/// DisposeOrchestratorServices.
		/// </summary>
		private IOrchestratorSettings _orchestratorSettings;
		private IMessageBatching _orchestratorLogger;
		private SignalRProvider _signalRProvider;
		private HeartbeatGenerator _heartbeatGenerator;
		private NotificationProcessor _notificationProcessor;

		public OrchestratorController(
			IServiceProvider serviceProvider,
			IExecutionManager executionManager,
			IRobotSettings robotSettings,
			IOrchestratorState orchestratorState,
			IPersistenceBlobManager persistenceBlobManager,
			IUnattendedSessions sessions,
			IRobotUpdateService robotUpdateService,
			IMessageBatchingFactory messageBatchingFactory,
			MediaUploader mediaUploader,
			RobotServiceTelemetry robotServiceTelemetry,
			TaskScheduler scheduler,
			IEnvironment environment)
		{
			_serviceProvider = serviceProvider;
			_executionManager = executionManager;
			// Subscribing here makes the end of a shutdown run a non-persistent disconnect.
			_executionManager.OnShutdownEnd += OnShutdownEnd;
			_robotSettings = robotSettings;
			// Requires the concrete OrchestratorState; any other implementation throws
			// InvalidCastException here.
			_orchestratorState = (OrchestratorState)orchestratorState;
			_persistenceBlobManager = persistenceBlobManager;
			_sessions = sessions;
			_messageBatchingFactory = messageBatchingFactory;
			_mediaUploader = mediaUploader;
			_scheduler = scheduler;
			_robotServiceTelemetry = robotServiceTelemetry;
			_robotUpdateService = robotUpdateService;
			_environment = environment;
			// One HttpClient serves every connection for the controller's lifetime.
			_httpClient = CreateOrchestratorHttpClient();
		}

		private HttpClient CreateOrchestratorHttpClient()
		{
			// A pooled connection lifetime makes sockets get recycled after that span instead of
			// being reused indefinitely by this long-lived client.
			var httpClient = new HttpClient(
				new OrchestratorHttpHandler(
					new SocketsHttpHandler
					{
						PooledConnectionLifetime = _environment.UiPathHttpConnectionLifetime(),
					}))
			{
				// With no client-wide timeout, a request ends only on a response or when its
				// cancellation token fires.
				Timeout = Timeout.InfiniteTimeSpan
			};
			httpClient.DefaultRequestHeaders.Accept.Add(OrchestratorClientExtensions.JsonMediaTypeHeader);
			return httpClient;
		}

		async Task ISingleThreadedHostedService.StartAsync(CancellationToken _)
		{
			_orchestratorState.SetPending();
			TraceUtils.TracePerformanceEvent("OrchestratorController: starting ...");
			// StartAsync returns without awaiting the loop; a fault escaping the loop is only
			// traced.
			_scheduler.Run(async
				() =>
			{
				// Attaches the service's parent telemetry operation so activity started by the
				// loop nests under it.
				Activity.Current = _robotServiceTelemetry?.ParentOperation;

				while (true)
				{
					try
					{
						if (_orchestratorState.State == ConnectionState.NotConnected)
						{
							TraceUtils.TracePerformanceEvent("OrchestratorController: connecting ...");
							await TryConnectToServerAsync();
							TraceUtils.TracePerformanceEvent("OrchestratorController: connected.");
						}

						// Cancelling _cts throws OperationCanceledException here or in the lock
						// wait, which breaks the loop; other errors are traced and polling
						// continues.
						await Task.Delay(_tryConnectPeriod, _cts.Token);
					}
					catch (OperationCanceledException)
					{
						break;
					}
					catch (Exception ex)
					{
						Trace.TraceError($"Polling error: {ex}");
					}
				}
			}).TraceError();
		}

		private async Task PerformConnect(ConnectionInfo connectionInfo)
		{
			if (_orchestratorState.IsConnected())
			{
				throw new NotSupportedException(Resources.Robot_OrchestratorAlreadyConnected);
			}
			connectionInfo.Validate();

			try
			{
				// Rewrite rules are installed before any HTTP call, including the authority lookup
				// made during authentication.
				RewriteUrlsHandler.SetRules(connectionInfo.RewriteUrls);

				using (var operation = OpenTelemetryHelpers.StartOperation(OpenTelemetryHelpers.PerformanceActivitySource, "RobotService.ConnectOrchestrator"))
				{
					var installationId = _robotUpdateService.InstallationId;
					var authentication = await CreateMachineAuthentication(_httpClient, connectionInfo, installationId);
					var clientApi = await
						OrchestratorClientFactory.GetClientAsync(_httpClient, connectionInfo, authentication, _environment, _cts.Token);

					// update settings
					_orchestratorSettings = clientApi.Settings;

					await clientApi.ConnectAsync(_cts.Token);
					// Settings are persisted only after ConnectAsync succeeds, so the poll loop
					// reconnects with known-good values.
					SaveLocalSettings(connectionInfo);

					// If any later step throws, the catch below marks the failure and disposes
					// whatever services were already built.
					_orchestratorState.SetConnected(clientApi);
					operation.StopWithOk();
					CreateLogger(clientApi);
					_signalRProvider = new SignalRProvider(_orchestratorSettings, authentication, connectionInfo.DisableSignalR);

					var serverlessController = _serviceProvider.GetRequiredService<IServerlessController>();
					_heartbeatGenerator = new HeartbeatGenerator(
						clientApi,
						_signalRProvider,
						_orchestratorState,
						_persistenceBlobManager,
						_executionManager,
						_robotUpdateService,
						_scheduler,
						serverlessController,
						_orchestratorSettings,
						connectionInfo.ServerlessJobId);
					// A device-unknown report triggers a persistent, aborting disconnect without
					// blocking the heartbeat generator; failures are only traced.
					_heartbeatGenerator.DeviceUnknownEvent += (_, _) => OnDeviceUnknown().TraceError();

					// Receives the logger made by CreateLogger above, so that call has to come
					// first.
					_notificationProcessor = new NotificationProcessor(
						_executionManager,
						clientApi,
						_orchestratorLogger,
						_heartbeatGenerator,
						_persistenceBlobManager,
						_sessions,
						_robotSettings,
						_credentialsProxyClient,
						connectionInfo.UnattendedUserToken);
					_heartbeatGenerator.SubmitHeartbeat();
				}
			}
			catch (Exception ex)
			{
				// The exception is rethrown: TryConnectToServerAsync traces it, while
				// ConnectToServer passes it to its caller.
				_orchestratorState.MarkFailure(ex);
				await DisposeOrchestratorServices();
				throw;
			}
		}

		private async Task<MachineAuthentication> CreateMachineAuthentication(
			HttpClient httpClient,
			ConnectionInfo connectionInfo,
			string installationId)
		{
			IClientCredentialsService clientCredentialsService = null;

			// A pre-issued token wins over client credentials; with neither, the machine key is
			// used with a null credentials service.
			if (connectionInfo.UsePreIssuedMachineAccessToken)
			{
				Trace.TraceInformation("Trying to connect to Orchestrator using pre-issued machine access token");

				clientCredentialsService = new PreIsssuedMachineTokenService(connectionInfo.PreIssuedMachineAccessToken);
			}
			else if (connectionInfo.UseClientCredentials)
			{
				Trace.TraceInformation("Trying to connect to Orchestrator using client credentials");

				// A null authority means the server offers no client-credentials support.
				var identityUrl = await httpClient.GetAuthorityFromOrchestratorUrl(connectionInfo.ServerUrl);
				if (identityUrl == null)
				{
					throw new NotSupportedException(Resources.ClientCredentialNotSupported);
				}

				var clientSecret = connectionInfo.ClientSecret;
				var authority = new Authority(identityUrl, connectionInfo.MachineKey, clientSecret);

				clientCredentialsService = new ClientCredentialsService(authority, clientSecret);
			}
			else
			{
				Trace.TraceInformation("Trying to connect to Orchestrator using machine key");
			}

			var authManager = new MachineAuthentication(
				connectionInfo.MachineKey,
				clientCredentialsService,
				"OrchestratorApiUserAccess",
				installationId);
			return authManager;
		}

		private async Task TryConnectToServerAsync()
		{
			// The state is rechecked under the lock because ConnectToServer may have connected
			// between the loop's check and this point.
			using (await _lock.LockAsync(_cts.Token))
			{
				try
				{
					if (_orchestratorState.State != ConnectionState.NotConnected)
					{
						return;
					}

					var connectionInfo = _robotSettings.GetConnectionInfo();
					if (connectionInfo.IsValid())
					{
						await PerformConnect(connectionInfo);
					}
					else
					{
						// Invalid or absent saved settings leave the state disconnected without
						// any attempt.
						_orchestratorState.SetDisconnected(deviceUnknown: false);
					}
				}
				catch (Exception ex)
				{
					// Swallowed here so the loop simply retries after the next period.
					_orchestratorState.MarkFailure(ex);
					Trace.TraceError("ConnectToServer failed, reason: " + ex);
				}
			}
		}

		private async Task PerformDisconnectAsync(RunningJobHandling option, bool persistent)
		{
			try
			{
				// New jobs are refused for the whole disconnect; the finally restores intake even
				// if it fails.
				_executionManager.AcceptNewJobs = false;
				await PerformDisconnectCoreAsync(option, persistent);
			}
			finally
			{
				_executionManager.AcceptNewJobs = true;
			}
		}

		public async Task ConnectToServer(ConnectionInfo connectionInfo, CancellationToken ct)
		{
			// Validation runs before waiting on the lock, so bad input fails fast.
			connectionInfo.Validate();

			using (await _lock.LockAsync(ct))
			{
				if (_orchestratorState.IsConnected())
				{
					// Identical connection info makes the call a no-op; different info requires a
					// disconnect first.
					if (connectionInfo.IsTheSameAs(_robotSettings.GetConnectionInfo()))
					{
						return; //already connected
					}

					throw new NotSupportedException(Resources.Robot_OrchestratorAlreadyConnected);
				}

				// Connecting is refused while the execution manager holds any job.
				if (_executionManager.GetAllJobs().Any())
				{
					throw new NotSupportedException(Resources.Robot_ConnectToOrchestratorWhileJobRunning);
				}

				_orchestratorState.SetDisconnected(false);
				await PerformConnect(connectionInfo);
			}
		}

		private void ClearLocalSettings()
		{
			Trace.TraceWarning("Clearing local settings...");
			// The with-expression copies the settings, blanking only URL and credentials;
			// BaseServiceUrl becomes null rather than empty.
			_robotSettings.ConnectionSettings = _robotSettings.ConnectionSettings with
			{
				OrchestratorUrl = "",
				MachineKey = "",
				ClientSecret = "",
				BaseServiceUrl = null
			};
		}

		private void SaveLocalSettings(ConnectionInfo connectionInfo)
		{
			// Stores the server-reported ConfigurationUrl, not necessarily the URL the caller
			// supplied.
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
				// Resets so the new logger does not inherit a delay built up during an earlier
				// connection.
				_exponentialBackoff.Reset();
				_orchestratorLogger = _messageBatchingFactory.Create(_orchestratorSettings.PersistentLogSettings,
					args => LogHandler(args, client));
			}
			catch (Exception ex) { ex.Trace(); }
		}

		private static readonly TimeSpan _tryConnectPeriod = TimeSpan.FromSeconds(30);


		internal async Task LogHandler(MessageBatchArguments args, IOrchestratorClient client)
		{
			var consumed = new List<LogData>();
			// With machine-token support the whole batch goes in one call; otherwise one call per
			// RobotKey, e.g. keys A, A, B give two calls, and if B's call fails only the two A
			// entries count as consumed.
			if (client.Features.SubmitLogsWithMachineTokenAvailable)
			{
				await TryAsync(async () =>
				{
					await client.SubmitLogsWithMachineToken(args.Batch.Select(log => log.Message),
						args.Token);
					// consumed is filled only after the call succeeds, so a failed send leaves it
					// empty.
					consumed = new List<LogData>(args.Batch.Count);
					consumed.AddRange(args.Batch);
				});
			}
			else
			{
				foreach (var group in args.Batch.GroupBy(m => m.RobotKey))
				{
					await TryAsync(async () =>
					{
						await client.SubmitLogsWithRobotKey(group.Select(log => log.Message), group.Key,
							args.Token);
						consumed.AddRange(group);
					});
				}
			}

			// Only entries whose submission succeeded are reported back to the batching component.
			args.Consumed = consumed;

			// Each failure waits on the shared backoff before returning, slowing later sends until
			// a success resets it.
			async Task TryAsync(Func<Task> func)
			{
				try
				{
					await func();
					_exponentialBackoff.Reset();
				}
				catch (Exception ex)
				{
					ex.Trace();
					await _exponentialBackoff.Delay(args.Token);
				}
			}
		}

		private async Task DisposeOrchestratorServices()
		{
			_orchestratorSettings = null;

			try
			{
				// A single try guards all four steps, so an exception skips the remaining ones and
				// leaves their fields set.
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
			catch (Exception ex) { ex.Trace(); }
		}

		public async Task DisconnectFromServer(RunningJobHandling jobHandling, CancellationToken ct)
		{
			using (await _lock.LockAsync(ct))
			{
				await PerformDisconnectAsync(jobHandling, true);
			}
		}

		/// <summary>
		/// Shutdown disconnects non-persistently, stopping running jobs and keeping saved settings.
		/// </summary>
		private async Task OnShutdownEnd(object sender, ShutdownEventArgs args)
		{
			// await this lock... to avoid races with mutating requests sent by Orchestrator
			using (await _lock.LockAsync())
			{
				await PerformDisconnectAsync(RunningJobHandling.Stop, false);
			}
		}

		/// <summary>
		/// Only a live connection has running jobs, heartbeats and logs to settle; otherwise just
		/// the state changes. A connection that isn't live has its saved settings cleared only on a
		/// persistent disconnect, so a shutdown keeps them for the next start.
		/// </summary>
		private async Task PerformDisconnectCoreAsync(RunningJobHandling option, bool persistent)
		{
			if (_orchestratorState.State != ConnectionState.Connected)
			{
				if (persistent)
				{
					ClearLocalSettings();
				}
				_orchestratorState.SetDisconnected(persistent);
				return;
			}

			// Running jobs are settled before heartbeats stop and logs and media are flushed.
			await _executionManager.HandleRunningJobs(option);
			await FlushAsync(option);

			if (persistent)
			{
				ClearLocalSettings();
			}
			// The client is taken before the state change and used for the final disconnect, after
			// the services built on it are disposed.
			var client = _orchestratorState.Client;
			_orchestratorState.SetDisconnected(persistent);
			await DisposeOrchestratorServices();

			try
			{
				// CancellationToken.None lets this last call run to completion; its errors are
				// only traced.
				await client.DisconnectAsync(CancellationToken.None);
			}
			catch (Exception ex) { ex.Trace(); }
			TraceUtils.TracePerformanceEvent("Disconnect.Finalized");
		}

		private async Task FlushAsync(RunningJobHandling option)
		{
			try
			{
				// Logs are flushed only when waiting for completion or in a serverless context;
				// e.g. Stop outside serverless skips log flushing and calls the media flush with
				// true.
				var flushing = option == RunningJobHandling.WaitForCompletion || _environment.UiPathServerlessContext();

				if (_heartbeatGenerator != null)
				{
					await _heartbeatGenerator.StopAsync(true);
				}

				if (flushing)
				{
					// State is still Connected here, so FlushLogs passes its connection check.
					await FlushLogs();
				}

				await _mediaUploader.Flush(!flushing);
			}
			catch (Exception ex) { ex.Trace(); }
		}

		private async Task OnDeviceUnknown()
		{
			// If another disconnect already ran, the core sees a non-Connected state and only
			// clears settings and updates state.
			using (await _lock.LockAsync())
			{
				try
				{
					// Aborts running jobs and clears saved settings, so the poll loop won't
					// reconnect with them.
					await PerformDisconnectAsync(RunningJobHandling.Abort, true);
				}
				catch (Exception ex)
				{
					Trace.TraceWarning($"{nameof(OnDeviceUnknown)}: {ex}");
				}
			}
		}

		public async Task FlushLogs(CancellationToken ct = default)
		{
			if (!_orchestratorState.IsConnected())
			{
				throw new NotSupportedException(Resources.OrchestratorController_FlushLogsNotConnected);
			}

			// Uses the logger built by the current connection.
			await _orchestratorLogger.Flush(ct);
		}

		/// <summary>
		/// Nothing stops here; the poll loop ends only when _cts is cancelled.
		/// </summary>
		Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
	}
}
