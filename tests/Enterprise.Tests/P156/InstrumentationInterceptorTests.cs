using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.AppInsights;
using Xunit;

namespace Enterprise.Tests.P156
{
    public interface IPoster
    {
        void Post();

        void Fail();

        Task PostAsync();
    }

    [TelemetryInstrumentation(Kind = InstrumentationKinds.Event | InstrumentationKinds.Dependency | InstrumentationKinds.Metric)]
    public class Poster : IPoster
    {
        public void Post()
        {
        }

        public void Fail() => throw new InvalidOperationException("down");

        public async Task PostAsync() => await Task.Yield();
    }

    /// <summary>
    /// The instrumentation interceptor as the Windsor facility attaches it to attributed
    /// components, over the Application Insights provider.
    /// </summary>
    public class InstrumentationInterceptorTests : IDisposable
    {
        private readonly ConcurrentQueue<ITelemetry> _sent = new ConcurrentQueue<ITelemetry>();
        private readonly WindsorContainer _container = new WindsorContainer();
        private readonly AppInsightsProvider _provider;

        public InstrumentationInterceptorTests()
        {
            var configuration = new TelemetryConfiguration { TelemetryChannel = new Channel(_sent), ConnectionString = "InstrumentationKey=" + Guid.NewGuid() };
            _provider = new AppInsightsProvider(new TelemetryClient(configuration));
            _container.AddFacility<TelemetryInstrumentationFacility>();
            _container.Register(
                Component.For<ITelemetryProvider>().Instance(_provider),
                Component.For<ITelemetryInstrumentationInterceptor>().ImplementedBy<TelemetryInstrumentationInterceptor>(),
                Component.For<IPoster>().ImplementedBy<Poster>());
        }

        public void Dispose() => _container.Dispose();

        [Fact]
        public void CallIsTrackedAsEventDependencyAndDuration()
        {
            _container.Resolve<IPoster>().Post();
            _provider.Flush();

            Assert.Equal("Poster.Post", _sent.OfType<EventTelemetry>().Single().Name);
            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Poster.Post").Success);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Poster.Post");
        }

        [Fact]
        public void FailedCallIsAFailedDependency_TimedUnderItsOwnName()
        {
            Assert.Throws<InvalidOperationException>(() => _container.Resolve<IPoster>().Fail());
            _provider.Flush();

            Assert.False(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Poster.Fail").Success);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Poster.Fail.WithException");
        }

        [Fact]
        public async Task AsyncCallIsTimedWhenItsTaskCompletes()
        {
            await _container.Resolve<IPoster>().PostAsync();
            // The interceptor records the call in a continuation of the returned task.
            SpinWait.SpinUntil(() =>
            {
                _provider.Flush();
                return _sent.OfType<MetricTelemetry>().Any(m => m.Name == "Poster.PostAsync");
            }, TimeSpan.FromSeconds(5));

            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Poster.PostAsync").Success);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Poster.PostAsync");
        }

        private sealed class Channel : ITelemetryChannel
        {
            private readonly ConcurrentQueue<ITelemetry> _sent;

            public Channel(ConcurrentQueue<ITelemetry> sent) => _sent = sent;

            public bool? DeveloperMode { get; set; }

            public string EndpointAddress { get; set; }

            public void Send(ITelemetry item) => _sent.Enqueue(item);

            public void Flush()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
