/*
 * Fluent helpers on ITelemetryOperation that add to counters and set string properties. Each
 * helper returns the same operation so calls can be chained. NestedOperation uses Increment to add
 * its elapsed time to its parent.
 */
namespace UiPath.Platform.Telemetry.AppInsights
{
    internal static class TelemetryOperationExtensions
    {
        public static ITelemetryOperation Increment(this ITelemetryOperation operation, string counter, double value)
        {
            // A missing counter leaves current at 0. The first Increment("hits", 2) stores 2, and
            // a second stores 4.
            operation.Metrics.TryGetValue(counter, out var current);
            operation.Metrics[counter] = current + value;

            return operation;
        }

        public static ITelemetryOperation Increment(this ITelemetryOperation operation, string counter)
        {
            return operation.Increment(counter, 1);
        }

        public static ITelemetryOperation Set(this ITelemetryOperation operation, string property, string value)
        {
            operation.Properties[property] = value;

            return operation;
        }

        public static ITelemetryOperation Set(this ITelemetryOperation operation, string property, object value)
        {
            // A null value is stored as an empty string; any other object is stored as its
            // ToString text.
            return operation.Set(property, value?.ToString() ?? "");
        }
    }
}
