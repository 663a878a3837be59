using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using UiPath.Service.Core.Telemetry;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class RobotTelemetryTests
    {
        private sealed class Settings : IRobotSettings
        {
            public bool LowLevelTracing => false;
            public bool LoginToConsoleDefault => false;
            public ConnectionSettings ConnectionSettings { get; set; }
            public TimeSpan SessionCacheDuration => TimeSpan.Zero;
        }

        [Fact]
        public async Task RegisteredClient_RecordsEventsAndOperationsWithTheIdentity()
        {
            var services = new ServiceCollection()
                .AddSingleton(TaskScheduler.Default)
                .AddSingleton<IOrchestratorState, OrchestratorState>()
                .AddSingleton<IRobotSettings, Settings>()
                .AddRobotTelemetry()
                .BuildServiceProvider();
            var hosted = services.GetServices<IHostedService>().ToList();
            Assert.Single(hosted);
            await hosted[0].StartAsync(default);

            var eventName = "Test.Event." + Guid.NewGuid();
            var recorded = new ConcurrentBag<Activity>();
            using var listener = new ActivityListener
            {
                ShouldListenTo = source => source == RobotServiceTelemetry.RobotActivitySource,
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllDataAndRecorded,
                ActivityStopped = activity => { if (activity.OperationName == eventName) recorded.Add(activity); },
            };
            ActivitySource.AddActivityListener(listener);
            try
            {
                var client = services.GetRequiredService<IRobotTelemetryClient>();
                client.TrackEvent(eventName, new { Job = "Invoice" });
                var tracked = Assert.Single(recorded);
                Assert.Equal("Invoice", tracked.GetTagItem("Job"));
                var identity = JObject.Parse((string)tracked.GetTagItem("Identity"));
                Assert.Equal("Undefined", (string)identity["AuthenticationType"]);
                Assert.Null((string)identity["CloudUserId"]);

                // A client for a user carries that user's id; the original stays without one.
                client.WithIdentityCloudUserId(() => "user-1").TrackEvent(eventName, new { Job = "Invoice" });
                Assert.Contains(recorded, a => (string)JObject.Parse((string)a.GetTagItem("Identity"))["CloudUserId"] == "user-1");

                // An operation starts as failed, until its caller says otherwise.
                using var operation = client.StartOperation("Test.Operation", new { Size = 3 });
                Assert.Equal(ActivityStatusCode.Error, operation.Status);
                Assert.Equal(3L, Convert.ToInt64(operation.GetTagItem("Size")));

                // The job's executions take their identity from the same provider.
                Assert.Null(services.GetRequiredService<ITelemetryIdentityProvider>().GetIdentity().CloudUserId);
            }
            finally
            {
                await hosted[0].StopAsync(default);
            }
        }
    }
}
