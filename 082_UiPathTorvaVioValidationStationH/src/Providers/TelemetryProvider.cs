/*
 * Keeps the latest telemetry string for each document id in memory.
 */
using System.Collections.Generic;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Providers
{
    internal class TelemetryProvider : ITelemetryProvider
    {
        private readonly Dictionary<string, string> _telemetry = new Dictionary<string, string>();

        public string GetTelemetry(string documentId)
        {
            // An id with nothing saved throws KeyNotFoundException, so telemetry must be saved
            // before it is read.
            return _telemetry[documentId];
        }

        public void SaveTelemetry(string documentId, string telemetry)
        {
            Check.NotEmpty(documentId, nameof(documentId));
            Check.NotEmpty(telemetry, nameof(telemetry));

            // The indexer overwrites, so a second save for the same id replaces the first.
            _telemetry[documentId] = telemetry;
        }
    }
}
