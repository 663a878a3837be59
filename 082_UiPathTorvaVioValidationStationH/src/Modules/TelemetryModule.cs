/*
 * Lets the page read and store one telemetry string per document through a telemetry provider,
 * which the service reads again after the window closes.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Dynamic;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Modules
{
    internal class TelemetryModule
    {
        private readonly ITelemetryProvider _provider;

        public TelemetryModule(ITelemetryProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// This read has no try block, so a provider exception returns to the caller untraced; with
        /// the in-memory TelemetryProvider, an id with nothing saved throws KeyNotFoundException.
        /// </summary>
        public string GetTelemetry(string documentId)
        {
            return _provider.GetTelemetry(documentId);
        }

        public void SubmitTelemetry(string documentId, string telemetry)
        {
            try
            {
                Check.NotEmpty(documentId, nameof(documentId));
                Check.NotEmpty(telemetry, nameof(telemetry));

                _provider.SaveTelemetry(documentId, telemetry);
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                throw;
            }
        }
    }
}
