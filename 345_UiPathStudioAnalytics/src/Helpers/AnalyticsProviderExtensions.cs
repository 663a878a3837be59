using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Analytics.Helpers
{
    public static class AnalyticsProviderExtensions
    {
        /// <summary>
        /// Reports a user action by name; nothing is sent while analytics is off.
        /// </summary>
        public static void TrackAction(this IAnalyticsProvider analyticsProvider, string actionName)
        {
            if (!analyticsProvider.IsEnabled)
            {
                return;
            }

            _ = analyticsProvider.TrackEvent(
                AnalyticsEvents.Action_Executed,
                new AnalyticsPropertiesDictionary { { AnalyticsEventsProperties.ActionName, actionName } });
        }

        /// <summary>
        /// Reports a user action by name with the value that goes with it; nothing is sent while analytics is off.
        /// </summary>
        public static void TrackAction(this IAnalyticsProvider analyticsProvider, string actionName, string parameters)
        {
            if (!analyticsProvider.IsEnabled)
            {
                return;
            }

            _ = analyticsProvider.TrackEvent(
                AnalyticsEvents.Action_Executed,
                new AnalyticsPropertiesDictionary
                {
                    { AnalyticsEventsProperties.ActionName, actionName },
                    { AnalyticsEventsProperties.Parameters, parameters }
                });
        }

        /// <summary>Sends a user action by name, with the value that goes with it when there is one.</summary>
        public static void TrackAction(this ITelemetryProvider telemetryProvider, string actionName, string parameters = null)
        {
            var properties = parameters == null
                ? new (string Name, object Value)[] { (nameof(AnalyticsEventsProperties.ActionName), actionName) }
                : new (string Name, object Value)[] { (nameof(AnalyticsEventsProperties.ActionName), actionName), (nameof(AnalyticsEventsProperties.Parameters), parameters) };
            telemetryProvider.FireEvent(AnalyticsEvents.Action_Executed.ToAnalyticsName(), properties);
        }
    }
}
