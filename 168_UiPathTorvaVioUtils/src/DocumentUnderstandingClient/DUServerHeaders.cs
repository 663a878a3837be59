/*
 * Names of custom HTTP headers for the license key, API version, correlation ID and prediction ID.
 */
namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal static class DUServerHeaders
    {
        public const string LicenseKey = "X-UIPATH-License";
        public const string ApiVersion = "X-UIPATH-Version";
        public const string CorrelationId = "X-UIPATH-CorrelationId";
        public const string PredictionId = "X-UIPATH-PredictionId";
    }
}
