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
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Orchestrator.Telemetry.AppInsight;
using Xunit;

namespace Enterprise.Tests.P304
{
    public interface ISender
    {
        void Send();

        void Fail();

        Task SendAsync();

        void Count();
    }

    [TelemetryInstrumentation(Kind = InstrumentationKinds.Telemetry | InstrumentationKinds.Event | InstrumentationKinds.Metrics)]
    public class Sender : ISender
    {
        public void Send()
        {
        }

        public void Fail() => throw new InvalidOperationException("down");

        public async Task SendAsync() => await Task.Yield();

        [TelemetryInstrumentation(Kind = InstrumentationKinds.Event)]
        public void Count()
        {
        }
    }

    /// <summary>
    /// The orchestrator's instrumentation interceptor as its facility attaches it to attributed
    /// components, over the orchestrator's Application Insights provider.
    /// </summary>
    public class InstrumentationInterceptorTests : IDisposable
    {
        private readonly ConcurrentQueue<ITelemetry> _sent = new ConcurrentQueue<ITelemetry>();
        private readonly WindsorContainer _container = new WindsorContainer();
        private readonly AppInsightProvider _provider;

        public InstrumentationInterceptorTests()
        {
            var configuration = new TelemetryConfiguration { TelemetryChannel = new Channel(_sent), ConnectionString = "InstrumentationKey=" + Guid.NewGuid() };
            _provider = new AppInsightProvider(new TelemetryClient(configuration));
            _container.AddFacility<TelemetryInstrumentationFacility>();
            _container.Register(
                Component.For<ITelemetryProvider>().Instance(_provider),
                Component.For<ITelemetryInstrumentationInterceptor>().ImplementedBy<TelemetryInstrumentationInterceptor>(),
                Component.For<ISender>().ImplementedBy<Sender>());
        }

        public void Dispose() => _container.Dispose();

        [Fact]
        public void Call_is_tracked_as_dependency_event_and_duration()
        {
            _container.Resolve<ISender>().Send();
            _provider.Flush();

            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Sender.Send").Success);
            Assert.Equal("Sender.Send", _sent.OfType<EventTelemetry>().Single().Name);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Sender.Send");
        }

        [Fact]
        public void Failed_call_is_a_failed_dependency_timed_under_its_own_name()
        {
            Assert.Throws<InvalidOperationException>(() => _container.Resolve<ISender>().Fail());
            _provider.Flush();

            Assert.False(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Sender.Fail").Success);
            Assert.Contains(_sent.OfType<MetricTelemetry>(), m => m.Name == "Sender.Fail.WithException");
            Assert.DoesNotContain(_sent.OfType<MetricTelemetry>(), m => m.Name == "Sender.Fail");
        }

        [Fact]
        public void Method_attribute_overrides_the_class_one()
        {
            _container.Resolve<ISender>().Count();
            _provider.Flush();

            Assert.Equal("Sender.Count", _sent.OfType<EventTelemetry>().Single().Name);
            Assert.Empty(_sent.OfType<DependencyTelemetry>());
            Assert.Empty(_sent.OfType<MetricTelemetry>());
        }

        [Fact]
        public async Task Async_call_is_recorded_when_its_task_completes()
        {
            await _container.Resolve<ISender>().SendAsync();
            SpinWait.SpinUntil(() =>
            {
                _provider.Flush();
                return _sent.OfType<MetricTelemetry>().Any(m => m.Name == "Sender.SendAsync");
            }, TimeSpan.FromSeconds(5));

            Assert.True(_sent.OfType<DependencyTelemetry>().Single(d => d.Name == "Sender.SendAsync").Success);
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
