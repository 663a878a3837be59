using TelemetryClient.Contracts.Model;

namespace UiPath.Studio.Analytics.Contracts
{
    /// <summary>
    /// Sends the studio's telemetry events.
    /// </summary>
    public interface ITelemetryProvider
    {
        /// <summary>Sends an event by name with its properties.</summary>
        void FireEvent(string eventName, params (string Name, object Value)[] properties);
    }

    /// <summary>
    /// A provider that also sends events that carry their own tagged properties.
    /// </summary>
    public interface ITelemetryProviderExtended : ITelemetryProvider
    {
        void TrackEvent(TelemetryEvent telemetryEvent);
    }
}
