using System;

namespace UiPath.Studio.Plugin.Workflow.Analytics.CrossDomain
{
    /// <summary>
    /// The setter is write-only, and event payloads are serializable so they can cross domains.
    /// </summary>
    public interface IAnalyticsProxy
    {
        /// <summary>
        /// Disables or enables tracking events.
        /// </summary>
        bool IsEnabled { set; }
        event EventHandler<SerializableAnalyticsEvent> TrackEventRequested;
    }
}
