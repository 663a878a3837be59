using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Models;
using UiPath.Models.Service;
using UiPath.Robot.Api.Serverless;
using UiPath.Robot.Core;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Core;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Orchestrator;
using UiPath.Shared;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ServerlessControllerTests
    {
        private sealed class Environment : IEnvironment
        {
            public Dictionary<string, string> Variables = new Dictionary<string, string>();
            public string GetEnvironmentVariable(string name) => Variables.TryGetValue(name, out var value) ? value : null;
        }

        private sealed class Orchestrator : IOrchestratorController
        {
            public ConnectionInfo Connected;
            public readonly List<RunningJobHandling> Disconnects = new List<RunningJobHandling>();
            public Task ConnectToServer(ConnectionInfo connectionInfo, CancellationToken ct) { Connected = connectionInfo; return Task.CompletedTask; }
            public Task DisconnectFromServer(RunningJobHandling jobHandling, CancellationToken ct = default) { Disconnects.Add(jobHandling); return Task.CompletedTask; }
            public Task FlushLogs(CancellationToken ct = default) => Task.CompletedTask;
        }

        /// <summary>Records the stops and the shutdown that the controller asks for.</summary>
        private sealed class Jobs : IExecutionManager
        {
            public readonly List<(Guid, StopStrategy)> Stopped = new List<(Guid, StopStrategy)>();
            public bool ShutdownRequested;
            public bool AcceptNewJobs { get; set; }
            public event EventHandler<StartJobArgs> JobStarting { add { } remove { } }
            public event AsyncEventHandler<ShutdownEventArgs> OnShutdownEnd { add { } remove { } }
            public void StopJob(Guid jobId, StopStrategy strategy) => Stopped.Add((jobId, strategy));
            public void Shutdown() => ShutdownRequested = true;
            public IReadOnlyCollection<IJob> GetAllJobs() => throw new NotSupportedException();
            public List<RunningJobStatus> GetRunningJobs(UserIdentity userIdentity) => throw new NotSupportedException();
            public JobStatus GetJobStatus(Guid jobId) => throw new NotSupportedException();
            public IJob GetJob(Guid jobId) => throw new NotSupportedException();
            public void StartJob(StartJobArgs args) => throw new NotSupportedException();
            public Task PauseJob(Guid jobId) => throw new NotSupportedException();
            public Task ResumeJob(Guid jobId) => throw new NotSupportedException();
            public Task HandleRunningJobs(RunningJobHandling jobHandling, CancellationToken ct = default) => throw new NotSupportedException();
            public PersistenceFile OpenPersistenceFile(Guid jobId, Guid instanceId, bool create) => throw new NotSupportedException();
            public void RemovePersistenceFile(Guid instanceId) => throw new NotSupportedException();
        }

        private static (ServerlessController, Orchestrator, Jobs) Controller(bool multiJob)
        {
            var environment = new Environment();
            if (multiJob)
                environment.Variables[FeatureFlags.Constants.UiPathServerlessMultiJob] = "";
            var orchestrator = new Orchestrator();
            var jobs = new Jobs();
            var controller = new ServerlessController(null, orchestrator, jobs, RobotServiceTelemetry.Instance(), new FeatureFlags(environment), TaskScheduler.Default);
            return (controller, orchestrator, jobs);
        }

        [Fact]
        public async Task MultiJob_ClientStartsKillsAndHearsOfEndedJobsOverThePipe()
        {
            var (controller, orchestrator, jobs) = Controller(multiJob: true);
            var hosted = (ISingleThreadedHostedService)controller;
            await hosted.StartAsync(default);
            try
            {
                using var pipe = new NamedPipeClientStream(".", ServerlessClient.EndpointName, PipeDirection.InOut, PipeOptions.Asynchronous);
                await pipe.ConnectAsync(10000);
                using var reader = new StreamReader(pipe);
                using var writer = new StreamWriter(pipe) { AutoFlush = true };
                async Task<JObject> Read() => JObject.Parse(await reader.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(30)));
                async Task<JObject> Call(int id, string method, params object[] args)
                {
                    await writer.WriteLineAsync(new JObject { ["Id"] = id, ["Endpoint"] = nameof(IServerlessClient), ["Method"] = method, ["Args"] = JArray.FromObject(args) }.ToString(Newtonsoft.Json.Formatting.None));
                    return await Read();
                }

                var jobId = Guid.NewGuid();
                var reply = await Call(1, "StartJob", new { JobId = jobId, MachineKey = "key", OrchestratorUrl = "http://127.0.0.1/", ClientSecret = "secret", DisableSignalR = true, TelemetryTraceId = ActivityIds.Trace, TelemetrySpanId = ActivityIds.Span });
                Assert.True((bool)reply["Result"], reply.ToString());
                Assert.Equal(jobId, orchestrator.Connected.ServerlessJobId);
                Assert.Equal("key", orchestrator.Connected.MachineKey);
                Assert.True(orchestrator.Connected.UseClientCredentials);
                Assert.True(orchestrator.Connected.DisableSignalR);

                Assert.True((bool)(await Call(2, "KillJob", jobId))["Result"]);
                Assert.Equal((jobId, StopStrategy.CancelThenKill), Assert.Single(jobs.Stopped));

                // A job that ends before any client registered is told to the client that registers.
                await controller.NotifyJobEnded(jobId);
                Assert.Equal(RunningJobHandling.Abort, Assert.Single(orchestrator.Disconnects));
                await writer.WriteLineAsync(new JObject { ["Id"] = 3, ["Endpoint"] = nameof(IServerlessClient), ["Method"] = "Register", ["Args"] = new JArray() }.ToString(Newtonsoft.Json.Formatting.None));
                var lines = new List<JObject> { await Read(), await Read() };
                Assert.Contains(lines, line => (int?)line["Id"] == 3 && (bool)line["Result"]);
                Assert.Contains(lines, line => (string)line["Callback"] == "JobEnded" && (Guid)line["Args"][0] == jobId);

                // Later ends go to the registered client at once.
                var second = Guid.NewGuid();
                await controller.NotifyJobEnded(second);
                var ended = await Read();
                Assert.Equal("JobEnded", (string)ended["Callback"]);
                Assert.Equal(second, (Guid)ended["Args"][0]);
                Assert.False(jobs.ShutdownRequested);
            }
            finally
            {
                await hosted.StopAsync(default);
            }
        }

        [Fact]
        public async Task SingleJob_TheEndOfItsJobShutsTheServiceDown()
        {
            var (controller, orchestrator, jobs) = Controller(multiJob: false);
            await ((ISingleThreadedHostedService)controller).StartAsync(default);
            await controller.NotifyJobEnded(Guid.NewGuid());
            Assert.True(jobs.ShutdownRequested);
            Assert.Empty(orchestrator.Disconnects);
            await ((ISingleThreadedHostedService)controller).StopAsync(default);
        }

        private static class ActivityIds
        {
            public const string Trace = "0af7651916cd43dd8448eb211c80319c";
            public const string Span = "b7ad6b7169203331";
        }
    }
}
