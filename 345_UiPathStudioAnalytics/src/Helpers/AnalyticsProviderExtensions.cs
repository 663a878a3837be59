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
    }
}
