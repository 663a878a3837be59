using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Platform.Telemetry.Abstractions.Extensions;
using Xunit;

namespace Enterprise.Tests.P102
{
    public interface IWork
    {
        int Run(int x);
    }

    [TelemetryInstrumentation]
    public class MarkedWork : IWork
    {
        public int Run(int x) => x + 1;
    }

    public class MarkedMethodWork : IWork
    {
        [TelemetryInstrumentation(Kind = InstrumentationKinds.Event)]
        public int Run(int x) => x + 2;
    }

    public class PlainWork : IWork
    {
        public int Run(int x) => x + 3;
    }

    public class TelemetryAbstractionsTests
    {
        private sealed class RecordingProvider : ITelemetryProvider
        {
            public readonly List<string> Calls = new();
            public OperationOptions LastOptions;
            public IDictionary<string, string> LastProperties;
            public IDictionary<string, double> LastMetrics;

            public void TrackOperation(OperationOptions operationOptions, Action operation) { LastOptions = operationOptions; Calls.Add("op"); operation(); }
            public Task TrackOperationAsync(OperationOptions operationOptions, Func<Task> operation) { LastOptions = operationOptions; return operation(); }
            public Task<T> TrackOperationAsync<T>(OperationOptions operationOptions, Func<Task<T>> operation) { LastOptions = operationOptions; return operation(); }
            public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) { Calls.Add("event:" + eventName); LastProperties = properties; LastMetrics = metrics; }
            public void TrackMetric(string name, double value, IDictionary<string, string> properties = null) { Calls.Add("metric:" + name + "=" + value); LastProperties = properties; }
            public void TrackException(Exception exception, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null) { Calls.Add("exception"); LastProperties = properties; LastMetrics = metrics; }
        }

        private sealed class Context : ITelemetryContext
        {
            public IDictionary<string, string> Properties { get; } = new Dictionary<string, string> { ["tenant"] = "t1" };
            public IDictionary<string, double> Metrics { get; } = new Dictionary<string, double> { ["items"] = 3 };
        }

        private static IWork Resolve<TImpl>() where TImpl : class, IWork
        {
            var container = new WindsorContainer();
            container.AddFacility<TelemetryInstrumentationFacility>();
            container.Register(
                Component.For<ITelemetryInstrumentationInterceptor>().ImplementedBy<NullTelemetryInstrumentationInterceptor>(),
                Component.For<IWork>().ImplementedBy<TImpl>());
            return container.Resolve<IWork>();
        }

        [Fact]
        public void Facility_proxies_components_marked_on_the_class_or_a_method_and_the_call_still_runs()
        {
            var marked = Resolve<MarkedWork>();
            var markedMethod = Resolve<MarkedMethodWork>();

            Assert.True(ProxyUtil.IsProxy(marked));
            Assert.Equal(2, marked.Run(1));
            Assert.True(ProxyUtil.IsProxy(markedMethod));
            Assert.Equal(3, markedMethod.Run(1));
        }

        [Fact]
        public void Facility_leaves_unmarked_components_alone()
        {
            var plain = Resolve<PlainWork>();

            Assert.False(ProxyUtil.IsProxy(plain));
            Assert.Equal(4, plain.Run(1));
        }

        [Fact]
        public void TrackOperation_names_the_operation_after_the_caller_and_runs_it()
        {
            var provider = new RecordingProvider();
            var ran = false;

            provider.TrackOperation(() => ran = true);

            Assert.True(ran);
            Assert.Equal(nameof(TrackOperation_names_the_operation_after_the_caller_and_runs_it), provider.LastOptions.OperationName);
            Assert.Equal(TelemetryOperationScope.Nested, provider.LastOptions.TelemetryScope);
        }

        [Fact]
        public void Context_overloads_send_its_properties_and_metrics_but_a_metric_only_gets_properties()
        {
            var provider = new RecordingProvider();
            var context = new Context();

            provider.TrackEvent("Saved", context);
            Assert.Same(context.Properties, provider.LastProperties);
            Assert.Same(context.Metrics, provider.LastMetrics);

            provider.LastMetrics = null;
            provider.TrackMetric("Size", 7, context);
            Assert.Same(context.Properties, provider.LastProperties);
            Assert.Null(provider.LastMetrics);
            Assert.Equal(new[] { "event:Saved", "metric:Size=7" }, provider.Calls);
        }
    }
}
