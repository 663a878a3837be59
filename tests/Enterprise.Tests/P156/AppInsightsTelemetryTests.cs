using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.AspNetCore;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Application.ApplicationInsights;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.AppInsights;
using Xunit;

namespace Enterprise.Tests.P156
{
    /// <summary>
    /// AddTelemetry with the identity server's processor factories, as a web program registers
    /// them: what the processor chain lets through to the channel.
    /// </summary>
    public class AppInsightsTelemetryTests : IDisposable
    {
        private readonly CapturingChannel _channel = new CapturingChannel();
        private readonly IHost _host;

        public AppInsightsTelemetryTests()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["TelemetrySettings:Enabled"] = "true",
                ["TelemetrySettings:Key"] = Guid.NewGuid().ToString(),
                ["TelemetrySettings:ApplicationName"] = "identity",
                ["TelemetrySettings:FilteredTypes"] = "metric"
            }).Build();
            _host = new HostBuilder().ConfigureWebHost(web => web.UseTestServer().Configure(app => { }).ConfigureServices(services =>
            {
                services.AddTelemetry(configuration,
                    new RequestTelemetryProcessorFactory(new RequestTelemetryConfiguration { UrisToExclude = new[] { "/health" } }),
                    new HttpDependencyTelemetryProcessorFactory(new HttpDependencyTelemetryConfiguration
                    {
                        DurationThresholdMSecs = TimeSpan.FromSeconds(1),
                        UrisToLogUnconditionally = new[] { "location" }
                    }),
                    new SqlDependencyTelemetryProcessorFactory(new SqlDependencyTelemetryConfiguration { DurationThresholdMSecs = TimeSpan.FromSeconds(1) }));
                services.AddSingleton<ITelemetryChannel>(_channel);
            })).Start();
        }

        public void Dispose() => _host.Dispose();

        private TelemetryClient Client => _host.Services.GetRequiredService<TelemetryClient>();

        /// <summary>
        /// Names of the items of this test: the web host also collects the process's other
        /// requests and HTTP calls.
        /// </summary>
        private IEnumerable<string> Sent<T>(string marker) where T : OperationTelemetry =>
            _channel.Items.OfType<T>().Select(t => t is DependencyTelemetry d ? d.Data : t.Name).Where(n => n != null && n.Contains(marker)).ToList();

        private static DependencyTelemetry Dependency(string type, string data, double seconds, bool success) =>
            new DependencyTelemetry { Type = type, Data = data, Duration = TimeSpan.FromSeconds(seconds), Success = success, Name = data };

        [Fact]
        public void ProviderEventsReachTheChannel_WithTheApplicationName()
        {
            _host.Services.GetRequiredService<ITelemetryProvider>().TrackEvent("UserLoggedIn");

            var sent = Assert.Single(_channel.Items.OfType<EventTelemetry>());
            Assert.Equal("UserLoggedIn", sent.Name);
            Assert.Equal("identity", sent.Context.Cloud.RoleName);
        }

        [Fact]
        public void FastSuccessfulHttpCallsAreDropped_UnlessSlowFailedOrAlwaysLogged()
        {
            Client.TrackDependency(Dependency("Http", "https://api.test/users", 0.1, true));
            Client.TrackDependency(Dependency("Http", "https://api.test/slow", 2, true));
            Client.TrackDependency(Dependency("Http", "https://api.test/failed", 0.1, false));
            Client.TrackDependency(Dependency("Http", "https://location.test/orgNames", 0.1, true));

            Assert.Equal(new[] { "https://api.test/slow", "https://api.test/failed", "https://location.test/orgNames" }, Sent<DependencyTelemetry>(".test/"));
        }

        [Fact]
        public void FastSuccessfulSqlCallsAreDropped()
        {
            Client.TrackDependency(Dependency("SQL", "SELECT 1", 0.1, true));
            Client.TrackDependency(Dependency("SQL", "SELECT 2", 3, true));

            Assert.Equal("SELECT 2", Assert.Single(Sent<DependencyTelemetry>("SELECT")));
        }

        [Fact]
        public void SuccessfulRequestsToExcludedUrisAndFilteredTypesAreDropped()
        {
            Client.TrackRequest(new RequestTelemetry { Name = "id.test health", Url = new Uri("https://id.test/health"), Success = true, Duration = TimeSpan.FromMilliseconds(5) });
            Client.TrackRequest(new RequestTelemetry { Name = "id.test token", Url = new Uri("https://id.test/connect/token"), Success = true, Duration = TimeSpan.FromMilliseconds(5) });
            Client.TrackMetric(new MetricTelemetry("Identity.Logins", 1));

            Assert.Equal("id.test token", Assert.Single(Sent<RequestTelemetry>("id.test")));
            Assert.Empty(_channel.Items.OfType<MetricTelemetry>().Where(m => m.Name == "Identity.Logins"));
        }

        [Fact]
        public void DisabledTelemetryRegistersTheNullProvider()
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["TelemetrySettings:Enabled"] = "false"
            }).Build();

            var provider = new ServiceCollection().AddTelemetry(configuration).BuildServiceProvider();

            Assert.IsType<NullTelemetryProvider>(provider.GetRequiredService<ITelemetryProvider>());
        }

        private sealed class CapturingChannel : ITelemetryChannel
        {
            public ConcurrentQueue<ITelemetry> Queue { get; } = new ConcurrentQueue<ITelemetry>();

            public IEnumerable<ITelemetry> Items => Queue.ToArray();

            public bool? DeveloperMode { get; set; }

            public string EndpointAddress { get; set; }

            public void Send(ITelemetry item) => Queue.Enqueue(item);

            public void Flush()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
