using System.Collections.Generic;

namespace UiPath.Platform.Ledger.Interfaces
{
    /// <summary>
    /// Sink for the ledger's telemetry events and metrics; NullTelemetryProvider drops them.
    /// </summary>
    public interface ILedgerTelemetryProvider
    {
        void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null);

        void TrackMetric(string name, double value, IDictionary<string, string> properties = null);
    }
}
