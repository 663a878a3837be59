/*
 * Telemetry sink whose methods do nothing, so every event and metric is discarded. The shared
 * Instance can stand where no other ILedgerTelemetryProvider is supplied, so callers need no null
 * checks.
 */
using System.Collections.Generic;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Common
{
    public sealed class NullTelemetryProvider : ILedgerTelemetryProvider
    {
        public static readonly NullTelemetryProvider Instance = new();

        public void TrackEvent(string eventName, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
        }

        public void TrackMetric(string name, double value, IDictionary<string, string> properties = null)
        {
        }
    }
}
