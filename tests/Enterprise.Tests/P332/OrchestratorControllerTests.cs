using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using UiPath.Models;
using UiPath.Models.Service;
using UiPath.Robot.Core;
using UiPath.Service;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Core;
using UiPath.Service.Core.Impl.Media;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Orchestrator.Access;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Impl;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Impl;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Orchestrator.Logging;
using UiPath.Service.Settings;
using UiPath.Shared;
using UiPath.UpdateService.Client.Api;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class OrchestratorControllerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p332-orchestrator-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>A loopback server on a free port that answers the robot's calls and records them.</summary>
        private sealed class FakeServer : IDisposable
        {
            private readonly HttpListener _listener;
            public readonly ConcurrentQueue<(string Path, string MachineKey, string Body)> Requests = new();
            public bool DeviceUnknown;
            public string Url { get; }

            public FakeServer()
            {
                _listener = LoopbackPort.Http(out var url);
                Url = url;
                _ = Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); } catch { return; }
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var path = context.Request.Url.PathAndQuery;
                    Requests.Enqueue((path, context.Request.Headers[MachineAuthentication.MachineKeyHeader], body));
                    var answer = "";
                    if (path.EndsWith("/api/robot/settings"))
                        answer = new JObject
                        {
                            ["ConfigurationUrl"] = Url,
                            ["PersistentLogSettings"] = new JObject { ["LogsDatabaseKey"] = Guid.NewGuid().ToString(), ["LogsMaxBatchSize"] = 10, ["LogsFlushInterval"] = "00:00:00.050" },
                        }.ToString();
                    else if (path.Contains("openid-configuration") || (path.EndsWith("/heartbeat") && DeviceUnknown))
                        context.Response.StatusCode = 404;
                    var bytes = Encoding.UTF8.GetBytes(answer);
                    // A caller that has gone (a heartbeat that the robot's stop cancelled) loses only its
                    // own answer; the server goes on answering the calls after it (the disconnect).
                    try
                    {
                        await context.Response.OutputStream.WriteAsync(bytes);
                        context.Response.Close();
                    }
                    catch (HttpListenerException)
                    {
                        context.Response.Abort();
                    }
                }
            }

            public void Dispose() => _listener.Close();
        }

        private sealed class Jobs : IExecutionManager
        {
            public bool AcceptNewJobs { get; set; } = true;
            public event EventHandler<StartJobArgs> JobStarting { add { } remove { } }
            public event AsyncEventHandler<ShutdownEventArgs> OnShutdownEnd { add { } remove { } }
            public IReadOnlyCollection<IJob> GetAllJobs() => Array.Empty<IJob>();
            public Task HandleRunningJobs(RunningJobHandling jobHandling, CancellationToken ct = default) => Task.CompletedTask;
            public void StopJob(Guid jobId, StopStrategy strategy) => throw new NotSupportedException();
            public void Shutdown() => throw new NotSupportedException();
            public List<RunningJobStatus> GetRunningJobs(UserIdentity userIdentity) => throw new NotSupportedException();
            public JobStatus GetJobStatus(Guid jobId) => throw new NotSupportedException();
            public IJob GetJob(Guid jobId) => throw new NotSupportedException();
            public void StartJob(StartJobArgs args) => throw new NotSupportedException();
            public Task PauseJob(Guid jobId) => throw new NotSupportedException();
            public Task ResumeJob(Guid jobId) => throw new NotSupportedException();
            public PersistenceFile OpenPersistenceFile(Guid jobId, Guid instanceId, bool create) => throw new NotSupportedException();
            public void RemovePersistenceFile(Guid instanceId) => throw new NotSupportedException();
        }

        private sealed class Serverless : IServerlessController
        {
            public Task NotifyJobEnded(Guid jobId) => Task.CompletedTask;
        }

        private (OrchestratorController, OrchestratorState, RobotSettings) Controller()
        {
            var state = new OrchestratorState();
            var settings = new RobotSettings(Path.Combine(_folder, "RobotSettings.json"));
            var services = new ServiceCollection().AddSingleton<IServerlessController, Serverless>().BuildServiceProvider();
            var controller = new OrchestratorController(services, new Jobs(), settings, state, new PersistenceBlobManager(_folder),
                new UnattendedSessions(), new RobotUpdateService(), new MessageBatchingFactory(), new MediaUploader(new ScreenshotUploader(state)),
                RobotServiceTelemetry.Instance(), TaskScheduler.Default, new EnvironmentImpl());
            return (controller, state, settings);
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        private sealed class LongPolling : ISignalRSettings
        {
            public SignalRTransports SignalRTransports => SignalRTransports.LongPolling;
        }

        [Fact]
        public async Task SignalRClient_RetriesAFailedFirstConnect()
        {
            using var server = new FakeServer();
            var client = new SignalRClient("machine-key", new LongPolling());
            int Negotiations() => server.Requests.Count(r => r.Path.Contains("/negotiate"));

            // The server's empty answer fails the first connect; the loop tries again some ten seconds later.
            await client.InitHub(server.Url, "robotHub");
            Assert.Equal(1, Negotiations());
            for (var i = 0; i < 600 && Negotiations() < 2; i++)
                await Task.Delay(50);
            await client.ShutdownHub();
            Assert.Equal(2, Negotiations());
        }

        [Fact]
        public async Task Connect_ThroughRewrittenUrl_SavesSettingsAndHeartbeats_ThenDisconnectClearsThem()
        {
            using var server = new FakeServer();
            var (controller, state, settings) = Controller();
            var connection = new ConnectionInfo("machine-key", "http://orchestrator.invalid/")
            {
                RewriteUrls = new Dictionary<string, string> { ["http://orchestrator.invalid/"] = server.Url }
            };

            await controller.ConnectToServer(connection, default);

            Assert.Equal(ConnectionState.Connected, state.State);
            Assert.Equal(server.Url, settings.ConnectionSettings.OrchestratorUrl);
            Assert.Equal("machine-key", new RobotSettings(Path.Combine(_folder, "RobotSettings.json")).ConnectionSettings.MachineKey);
            await Until(() => server.Requests.Any(r => r.Path == "/api/robot/heartbeat"));
            Assert.All(server.Requests, r => Assert.Equal("machine-key", r.MachineKey));
            // The same connection again is no change; another one is refused while connected.
            await controller.ConnectToServer(new ConnectionInfo("machine-key", server.Url), default);
            await Assert.ThrowsAsync<NotSupportedException>(() => controller.ConnectToServer(new ConnectionInfo("other-key", server.Url), default));

            await controller.DisconnectFromServer(RunningJobHandling.Cancel, default);

            Assert.Equal(ConnectionState.NotConnected, state.State);
            Assert.Contains(server.Requests, r => r.Path == "/api/robot/disconnect");
            Assert.Equal("", settings.ConnectionSettings.MachineKey);
            await Assert.ThrowsAsync<NotSupportedException>(() => controller.FlushLogs());
        }

        /// <summary>
        /// The robot service as the program registers it connects the saved connection when it
        /// starts, without a connect call.
        /// </summary>
        [Fact]
        public async Task AtStart_TheSavedConnectionIsConnected()
        {
            using var server = new FakeServer();
            var path = Path.Combine(_folder, "RobotSettings.json");
            new RobotSettings(path).ConnectionSettings = new ConnectionSettings { OrchestratorUrl = server.Url, MachineKey = "machine-key" };
            using var host = new HostBuilder()
                .ConfigureServices(services => services.AddFrameworkRobotServices().AddSingleton<IRobotSettings>(new RobotSettings(path)))
                .Build();

            await host.StartAsync();
            try
            {
                var state = host.Services.GetRequiredService<IOrchestratorState>();
                await Until(() => state.IsConnected());
                Assert.Contains(server.Requests, r => r.Path == "/api/robot/connect" && r.MachineKey == "machine-key");
            }
            finally
            {
                await host.StopAsync();
            }
        }

        /// <summary>A persistent disconnect while the saved connection fails at start drops it, so it is not tried again.</summary>
        [Fact]
        public async Task AtStart_AFailingSavedConnection_IsDroppedByADisconnect()
        {
            string url;
            using (var gone = new FakeServer())
                url = gone.Url;
            var settings = new RobotSettings(Path.Combine(_folder, "RobotSettings.json"));
            settings.ConnectionSettings = new ConnectionSettings { OrchestratorUrl = url, MachineKey = "machine-key" };
            using var host = new HostBuilder()
                .ConfigureServices(services => services.AddFrameworkRobotServices().AddSingleton<IRobotSettings>(settings))
                .Build();

            await host.StartAsync();
            try
            {
                var state = host.Services.GetRequiredService<IOrchestratorState>();
                await Until(() => state.LastError != null);
                await host.Services.GetRequiredService<IOrchestratorController>().DisconnectFromServer(RunningJobHandling.Cancel);

                Assert.Equal("", settings.ConnectionSettings.MachineKey);
            }
            finally
            {
                await host.StopAsync();
            }
        }

        [Fact]
        public async Task UnknownDevice_AtHeartbeat_DisconnectsAndClearsTheSavedConnection()
        {
            using var server = new FakeServer { DeviceUnknown = true };
            var (controller, state, settings) = Controller();

            await controller.ConnectToServer(new ConnectionInfo("machine-key", server.Url), default);

            await Until(() => state.State == ConnectionState.NotConnected);
            Assert.True(state.DeviceUnknown);
            await Until(() => settings.ConnectionSettings.MachineKey == "");
        }

        [Fact]
        public async Task ClientCredentials_OnAServerWithoutAnAuthority_AreRefusedAndNothingIsSaved()
        {
            using var server = new FakeServer();
            var (controller, state, settings) = Controller();

            await Assert.ThrowsAsync<NotSupportedException>(() => controller.ConnectToServer(new ConnectionInfo("client-id", server.Url, clientSecret: "secret"), default));

            Assert.Equal(ConnectionState.NotConnected, state.State);
            Assert.IsType<NotSupportedException>(state.LastError);
            Assert.Null(settings.ConnectionSettings.MachineKey);
            Assert.DoesNotContain(server.Requests, r => r.Path == "/api/robot/connect");
        }

        private sealed class LogClient : IOrchestratorClient
        {
            public Guid FailingRobot;
            public readonly List<(Guid, string[])> Sent = new();
            public IOrchestratorSettings Settings => null;
            public OrchestratorFeatures Features { get; } = new();
            public Task SubmitLogsWithRobotKey(IEnumerable<string> logs, Guid robotKey, CancellationToken ct)
            {
                if (robotKey == FailingRobot)
                    throw new InvalidOperationException("refused");
                Sent.Add((robotKey, logs.ToArray()));
                return Task.CompletedTask;
            }
            public Task SubmitLogsWithMachineToken(IEnumerable<string> logs, CancellationToken ct) => throw new NotSupportedException();
            public Task ConnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task DisconnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task<bool> HeartbeatAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<IReadOnlyCollection<UiPath.Models.PublishedProcess>> GetProcessesAsync(CancellationToken ct = default) => throw new NotSupportedException();
            public Task<string> GetAccessTokenAsync(string scope, CancellationToken ct = default) => throw new NotSupportedException();
            public Task UploadScreenshotsAsync(Stream zip, string robotIdentifier, Guid jobId, CancellationToken ct = default) => throw new NotSupportedException();
        }

        [Fact]
        public async Task LogHandler_SendsEachRobotsLogsApart_AndConsumesOnlyWhatTheServerTook()
        {
            var (controller, _, _) = Controller();
            var good = Guid.NewGuid();
            var client = new LogClient { FailingRobot = Guid.NewGuid() };
            var logs = new[]
            {
                new LogData { Id = ObjectId.NewObjectId(), Message = "a", RobotKey = good },
                new LogData { Id = ObjectId.NewObjectId(), Message = "b", RobotKey = client.FailingRobot },
                new LogData { Id = ObjectId.NewObjectId(), Message = "c", RobotKey = good },
            };
            var args = new MessageBatchArguments(logs, default);

            await controller.LogHandler(args, client);

            var (robot, sent) = Assert.Single(client.Sent);
            Assert.Equal(good, robot);
            Assert.Equal(new[] { "a", "c" }, sent);
            Assert.Equal(new[] { logs[0], logs[2] }, args.Consumed);
        }

        [Fact]
        public async Task MessageBatchingFactory_HandsStoredLogsToTheHandler_UntilFlushed()
        {
            var handled = new ConcurrentQueue<string>();
            var batching = new MessageBatchingFactory().Create(
                new PersistentLogSettings { LogsDatabaseKey = "p332-" + Guid.NewGuid(), LogsFlushInterval = TimeSpan.FromMilliseconds(50) },
                args =>
                {
                    foreach (var log in args.Batch)
                        handled.Enqueue(log.Message);
                    args.Consumed = args.Batch.ToList();
                    return Task.CompletedTask;
                });
            await using (batching)
            {
                batching.PostMessage(new LogData { Message = "first", RobotKey = Guid.NewGuid() });
                batching.PostMessage(new LogData { Message = "second", RobotKey = Guid.NewGuid() });
                await batching.Flush(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
            }
            Assert.Equal(new[] { "first", "second" }, handled);
        }

        [Fact]
        public async Task CoreRobotServices_RegisterTheServerConnection_ExecutorFactory_Telemetry_AndServerless()
        {
            var services = new ServiceCollection()
                .AddSingleton<IHostApplicationLifetime, ApplicationLifetime>()
                .AddCoreRobotServices();
            await using var provider = services.BuildServiceProvider();

            Assert.IsType<OrchestratorController>(provider.GetRequiredService<IOrchestratorController>());
            Assert.IsType<ServerlessController>(provider.GetRequiredService<IServerlessController>());
            Assert.IsType<CoreExecutorFactory>(provider.GetRequiredService<IExecutorFactory>());
            Assert.NotNull(provider.GetRequiredService<IRobotTelemetryClient>());
            Assert.Same(provider.GetRequiredService<IRunningJobs>(), provider.GetRequiredService<IExecutionManager>());
            Assert.NotEmpty(provider.GetServices<IHostedService>());
        }

        private sealed class ApplicationLifetime : IHostApplicationLifetime
        {
            public CancellationToken ApplicationStarted => default;
            public CancellationToken ApplicationStopping => default;
            public CancellationToken ApplicationStopped => default;
            public void StopApplication() { }
        }
    }
}
