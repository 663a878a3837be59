namespace UiPath.Studio.Analytics.Contracts
{
    public static class EventHelpers
    {
        /// <summary>
        /// Transforms the i.e. Design_Opened into S.Design.Opened.
        /// </summary>
        public static string ToAnalyticsName(this AnalyticsEvents evt)
        {
            var sEvent = evt.ToString();

            // Every underscore becomes a dot, e.g. Design_Opened gives S.Design.Opened.
            sEvent = $"S.{sEvent.Replace("_", ".")}";

            return sEvent;
        }
    }
}
