using System;
using System.Collections.Concurrent;
using System.Linq;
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

        Task PostAsync(Task sent);
    }

    [TelemetryInstrumentation(Kind = InstrumentationKinds.Event | InstrumentationKinds.Dependency | InstrumentationKinds.Metric)]
    public class Poster : IPoster
    {
        public void Post()
        {
        }

        public void Fail() => throw new InvalidOperationException("down");

        // The call's task completes when the caller completes sent.
        public Task PostAsync(Task sent) => sent;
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
            var sent = new TaskCompletionSource();
            var call = _container.Resolve<IPoster>().PostAsync(sent.Task);
            Assert.Empty(_sent.OfType<DependencyTelemetry>());

            // The interceptor records the call in a continuation that runs on the thread completing
            // the returned task; a caller on another thread can resume before it is done, and a
            // flush meanwhile can cycle the SDK's aggregators under the metric's first value, which
            // is then never sent. Completing the task here runs the continuation before the flush.
            sent.SetResult();
            await call;
            _provider.Flush();

            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Poster.PostAsync").Success);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Poster.PostAsync");
        }

        [Fact]
        public async Task ACallAfterAPendingAsyncCallIsItsOwnDependency()
        {
            var poster = _container.Resolve<IPoster>();
            var sent = new TaskCompletionSource();
            var call = poster.PostAsync(sent.Task);

            // The pending call's operation must not stay current in this flow, or Post would nest
            // under it and send no dependency of its own.
            poster.Post();
            sent.SetResult();
            await call;
            _provider.Flush();

            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Poster.Post").Success);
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
