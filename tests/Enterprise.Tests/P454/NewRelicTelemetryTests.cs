using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.NewRelic;
using Xunit;

namespace Enterprise.Tests.P454
{
    /// <summary>
    /// No agent is attached here, so the agent API's calls do nothing and the provider's own logic runs.
    /// </summary>
    public class NewRelicTelemetryTests
    {
        private static IServiceProvider Register(params (string Key, string Value)[] settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(
                Array.ConvertAll(settings, s => new KeyValuePair<string, string>(s.Key, s.Value))).Build();
            return new ServiceCollection().AddTelemetry(configuration).BuildServiceProvider();
        }

        [Fact]
        public void AddTelemetry_ChoosesTheProviderFromTheSettings()
        {
            Assert.IsType<NullTelemetryProvider>(Register().GetRequiredService<ITelemetryProvider>());
            Assert.IsType<NullTelemetryProvider>(Register(("TelemetrySettings:Enabled", "false")).GetRequiredService<ITelemetryProvider>());
            Assert.IsType<NewRelicProvider>(Register(("TelemetrySettings:ApplicationName", "audit")).GetRequiredService<ITelemetryProvider>());
        }

        [Fact]
        public async Task TrackOperation_RunsNewAndNestedOperations_AndRefusesTwoNames()
        {
            var provider = new NewRelicProvider();
            var runs = 0;
            provider.TrackOperation(new OperationOptions { OperationName = "a", TelemetryScope = TelemetryOperationScope.NewOperation }, () => runs++);
            provider.TrackOperation(new OperationOptions { OperationActivity = new Activity("b") }, () => runs++);
            Assert.Equal(7, await provider.TrackOperationAsync(new OperationOptions { OperationName = "c" }, () => Task.FromResult(7)));
            Assert.Equal(2, runs);

            var both = new OperationOptions { OperationName = "a", OperationActivity = new Activity("b"), TelemetryScope = TelemetryOperationScope.New };
            Assert.Throws<InvalidOperationException>(() => provider.TrackOperation(both, () => runs++));
            Assert.Equal(2, runs);
        }

        private sealed class RecordingProvider : ITelemetryProvider
        {
            public readonly List<Exception> Exceptions = new List<Exception>();
            public void TrackOperation(OperationOptions operationOptions, Action operation) => operation();
            public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) => operation();
            public Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation) => operation();
            public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) { }
            public void TrackMetric(string name, double value, IDictionary<string, string> properties = null) { }
            public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) => Exceptions.Add(exception);
        }

        private sealed class Context : ITelemetryContext
        {
            public IDictionary<string, string> Properties { get; } = new Dictionary<string, string> { ["Tenant"] = "t1" };
            public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double> { ["Items"] = 3 };
        }

        [Fact]
        public async Task Middleware_TracksAndRethrowsAFailure_AndAsksTheContextOfEachRequest()
        {
            var recorder = new RecordingProvider();
            var contexts = 0;
            using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureServices(services => services.AddSingleton<ITelemetryProvider>(recorder))
                .Configure(app =>
                {
                    app.UseTelemetry(_ => { contexts++; return new Context(); });
                    app.Run(context => context.Request.Path == "/fail" ? throw new InvalidOperationException("boom") : context.Response.WriteAsync("ok"));
                })).StartAsync();

            var client = host.GetTestClient();
            Assert.Equal("ok", await client.GetStringAsync("/"));
            await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetAsync("/fail"));
            Assert.Equal("boom", Assert.Single(recorder.Exceptions).Message);
            Assert.Equal(2, contexts);
        }
    }
}
