// Stand-in for the helpers library's operations and custom events: both are activities of the
// given source; a custom event is an activity stopped as soon as it starts, marked by a tag that
// the exporter turns into an event.
using System.Collections.Generic;
using System.Diagnostics;

namespace UiPath.OpenTelemetry
{
    public static class OpenTelemetryHelpers
    {
        public const string CustomEventTag = "custom_event";

        public static ActivitySource PerformanceActivitySource { get; } = new ActivitySource(typeof(OpenTelemetryHelpers).Namespace + ".Performance");

        /// <summary>Null when nothing listens to the source; disposing the activity ends the operation.</summary>
        public static Activity StartOperation(ActivitySource source, string operationName) =>
            source.StartActivity(operationName, ActivityKind.Internal);

        /// <summary>
        /// Ends the operation (none where nothing listens) as succeeded.
        /// </summary>
        public static void StopWithOk(this Activity operation)
        {
            operation?.SetStatus(ActivityStatusCode.Ok);
            operation?.Stop();
        }

        public static void TrackCustomEvent(this ActivitySource source, string eventName, ActivityContext parentContext = default, IEnumerable<KeyValuePair<string, object>> fields = null)
        {
            var tags = new List<KeyValuePair<string, object>>(fields ?? new KeyValuePair<string, object>[0])
            {
                new KeyValuePair<string, object>(CustomEventTag, true)
            };
            source.StartActivity(eventName, ActivityKind.Internal, parentContext, tags)?.Stop();
        }
    }
}
