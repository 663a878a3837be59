/*
 * Contract for saving and reading back telemetry text keyed by document id.
 */
namespace UiPath.TorvaVio.ValidationStation.Host.Local.Providers
{
    internal interface ITelemetryProvider
    {
        string GetTelemetry(string documentId);
        void SaveTelemetry(string documentId, string telemetry);
    }
}
