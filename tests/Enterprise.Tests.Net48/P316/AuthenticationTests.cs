using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Api;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.Robot.Activities.Api;
using Xunit;

namespace Enterprise.Tests.P316
{
    public class AuthenticationTests
    {
        /// <summary>An executor that reports the given features and hands out "old", then "new" tokens.</summary>
        private sealed class Executor : IExecutorRuntime, IHasFeature, IRunningJobAccessProvider
        {
            private readonly string[] _features;
            public readonly List<string> Calls = new List<string>();

            public Executor(params string[] features) => _features = features;

            public IRunningJobAccessProvider AccessProvider => this;

            public IExecutorSettings Settings => null;

            public bool HasFeature(string feature) => Array.IndexOf(_features, feature) >= 0;

            public Task<string> GetAccessToken(string resourceType, bool forceRefresh)
            {
                Calls.Add($"{resourceType} refresh={forceRefresh}");
                return Task.FromResult(forceRefresh ? "new" : "old");
            }

            public Task<string> GetAccessToken(string resourceType, bool forceRefresh, CancellationToken cancellationToken)
            {
                Calls.Add("cancellable");
                return GetAccessToken(resourceType, forceRefresh);
            }
        }

        private sealed class Workflow : IWorkflowRuntime, IRobotSettings
        {
            public IRobotSettings RobotSettings => this;
            public IOrchestratorSettings OrchestratorSettings => null;
            public IStudioSettings StudioSettings => null;
            public Guid RobotId { get; } = Guid.Parse("0f0e0d0c-0b0a-4908-8706-050403020100");
            public IDictionary<string, object> LogFields => null;
            public void Log(LogMessage message, Guid workflowInstanceId) { }
        }

        [Fact]
        public async Task A_bearer_token_refused_by_the_server_is_refreshed_once()
        {
            using var server = new FakeServer(r => r.Headers["Authorization"] == "Bearer new"
                ? FakeServer.Json(200, "{\"value\":[{\"Id\":3}]}")
                : FakeServer.Json(401, ""));
            var executor = new Executor("AccessProviderV2");

            var authentication = ActivityContextExtensions.GetAuthentication(executor, new Workflow());
            var id = await OrchestratorClientTests.Client(server, authentication).GetBucketIdByNameAsync("b");

            Assert.Equal(3, id);
            Assert.Equal(new[] { "Orchestrator refresh=False", "Orchestrator refresh=True" }, executor.Calls);
        }

        [Fact]
        public async Task An_executor_with_the_cancellable_access_provider_gets_the_callers_token()
        {
            var executor = new Executor("AccessProviderV2", "AccessProviderV3");

            var authentication = (BearerTokenAuthentication)ActivityContextExtensions.GetAuthentication(executor, new Workflow());
            await authentication.TokenFactory(false);

            Assert.Equal("cancellable", executor.Calls[0]);
        }

        [Fact]
        public void Without_the_access_provider_the_robot_id_is_the_robot_key()
        {
            var authentication = ActivityContextExtensions.GetAuthentication(new Executor(), new Workflow());

            Assert.Equal("0f0e0d0c-0b0a-4908-8706-050403020100", ((RobotKeyAuthentication)authentication).RobotKey);
            Assert.Null(((RobotKeyAuthentication)ActivityContextExtensions.GetAuthentication(null, null)).RobotKey);
        }
    }
}
