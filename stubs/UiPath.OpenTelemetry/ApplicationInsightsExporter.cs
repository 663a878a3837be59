// Stand-in for the helpers library's Application Insights exporter: each activity becomes a
// request (server and consumer activities), an event (custom events) or a dependency (the rest),
// with the activity's tags as properties. The items go to the custom processor where one is set,
// else to the served Application Insights client for the connection string; without either they
// are dropped.
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using OpenTelemetry;

namespace UiPath.OpenTelemetry.ApplicationInsights
{
    public class ApplicationInsightsExporterOptions
    {
        public string ConnectionString { get; set; }

        /// <summary>Takes every item in place of the Application Insights client.</summary>
        public Action<ITelemetry> CustomProcessor { get; set; }
    }

    public sealed class ApplicationInsightsExporter : BaseExporter<Activity>
    {
        private readonly Action<ITelemetry> _process;
        private readonly TelemetryClient _client;

        private ApplicationInsightsExporter(ApplicationInsightsExporterOptions options)
        {
            _process = options.CustomProcessor;
            if (_process is null && !string.IsNullOrEmpty(options.ConnectionString))
            {
                _client = new TelemetryClient(new TelemetryConfiguration { ConnectionString = options.ConnectionString });
                _process = _client.Track;
            }
        }

        public static ApplicationInsightsExporter Create(ApplicationInsightsExporterOptions options) => new ApplicationInsightsExporter(options);

        public override ExportResult Export(in Batch<Activity> batch)
        {
            if (_process is null)
                return ExportResult.Success;
            foreach (var activity in batch)
                _process(ToTelemetry(activity));
            return ExportResult.Success;
        }

        protected override bool OnShutdown(int timeoutMilliseconds)
        {
            _client?.Flush();
            return true;
        }

        public static ITelemetry ToTelemetry(Activity activity)
        {
            ISupportProperties item;
            var success = activity.Status != ActivityStatusCode.Error;
            if (activity.GetTagItem(OpenTelemetryHelpers.CustomEventTag) != null)
            {
                item = new EventTelemetry(activity.DisplayName);
            }
            else if (activity.Kind == ActivityKind.Server || activity.Kind == ActivityKind.Consumer)
            {
                item = new RequestTelemetry(activity.DisplayName, activity.StartTimeUtc, activity.Duration, activity.Status.ToString(), success);
            }
            else
            {
                item = new DependencyTelemetry(activity.Kind.ToString(), null, activity.DisplayName, null, activity.StartTimeUtc, activity.Duration, null, success);
            }

            foreach (var tag in activity.TagObjects.Where(t => t.Key != OpenTelemetryHelpers.CustomEventTag && t.Value != null))
                item.Properties[tag.Key] = tag.Value.ToString();

            var telemetry = (ITelemetry)item;
            telemetry.Timestamp = activity.StartTimeUtc;
            telemetry.Context.Operation.Id = activity.TraceId.ToHexString();
            telemetry.Context.Operation.ParentId = activity.ParentSpanId.ToHexString();
            return telemetry;
        }
    }
}
