/*
 * Lets a caller pass one ITelemetryContext instead of separate property and metric collections;
 * each overload unpacks the context and calls the provider's matching method.
 */
using System;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public static class ITelemetryProviderExtensions
    {
        public static void TrackEvent(this ITelemetryProvider provider, string eventName, ITelemetryContext context)
        {
            provider.TrackEvent(eventName, context.Properties, context.Metrics);
        }

        public static void TrackException(this ITelemetryProvider provider, Exception exception, ITelemetryContext context)
        {
            provider.TrackException(exception, context.Properties, context.Metrics);
        }

        public static void TrackMetric(this ITelemetryProvider provider, string name, double value, ITelemetryContext context)
        {
            // Only the context's Properties go along here; its Metrics are not passed, and a null
            // context throws NullReferenceException.
            provider.TrackMetric(name, value, context.Properties);
        }
    }
}
