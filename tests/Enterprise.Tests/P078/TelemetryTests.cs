using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using OpenTelemetry;
using OpenTelemetry.Trace;
using UiPath.OpenTelemetry.ApplicationInsights;
using UiPath.Robot.Core.Telemetry;
using UiPath.Shared;
using Xunit;

namespace Enterprise.Tests.P078
{
    public class TelemetryTests
    {
        [Fact]
        public void TestExporter_CollectsWhatTheTracerExports()
        {
            var exporter = TelemetryExporters.CreateExporterFromConfiguration(
                new ExporterConfiguration { Properties = new ExporterProperties { Type = ExporterType.TestExporter } });
            var name = "P078.Export." + Guid.NewGuid().ToString("N");
            using var source = new ActivitySource("P078.TestExporter");
            using (Sdk.CreateTracerProviderBuilder().AddSource(source.Name).AddProcessor(new SimpleActivityExportProcessor(exporter)).Build())
            {
                source.StartActivity(name)?.Stop();
            }

            Assert.IsType<TestExporter>(exporter);
            Assert.Contains(TestExporter.Exported, a => a.DisplayName == name);
            TestExporter.ClearExported();
            Assert.DoesNotContain(TestExporter.Exported, a => a.DisplayName == name);
        }

        [Fact]
        public void Exporters_FollowTheConfiguredType()
        {
            Assert.IsType<ApplicationInsightsExporter>(TelemetryExporters.CreateDefaultExporter());
            Assert.IsType<ApplicationInsightsExporter>(TelemetryExporters.CreateExporterFromConfiguration(
                new ExporterConfiguration { Properties = new ApplicationInsightsExporterProperties { ConnectionString = "InstrumentationKey=00000000-0000-0000-0000-000000000000" } }));
            Assert.Null(TelemetryExporters.CreateExporterFromConfiguration(
                new ExporterConfiguration { Properties = new ExporterProperties { Type = (ExporterType)99 } }));
        }

        [Fact]
        public void ErrorTraces_BecomeCustomEventsUnlessLocalOnly()
        {
            var events = new ConcurrentQueue<Activity>();
            using var activityListener = new ActivityListener
            {
                ShouldListenTo = s => s.Name == "UiPath.Robot.TraceError",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllDataAndRecorded,
                ActivityStopped = events.Enqueue,
            };
            ActivitySource.AddActivityListener(activityListener);
            var listener = new ErrorTelemetryTraceListener();
            var id = Guid.NewGuid().ToString("N");
            string[] Sent() => events.Select(a => (string)a.GetTagItem("ErrorDetails")).Where(m => m != null && m.Contains(id)).ToArray();

            listener.TraceEvent(null, "robot", TraceEventType.Error, 0, "failed " + id);
            listener.TraceEvent(null, "robot", TraceEventType.Warning, 0, "warned " + id);
            using (TraceLocal.LocalOnly())
                listener.TraceEvent(null, "robot", TraceEventType.Critical, 0, "local " + id);

            Assert.Equal(new[] { "failed " + id }, Sent());

            Trace.Listeners.Add(listener);
            try
            {
                TraceLocal.TraceError("insignificant " + id);
                Trace.TraceError("traced " + id);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Equal(new[] { "failed " + id, "traced " + id }, Sent());
        }
    }
}
