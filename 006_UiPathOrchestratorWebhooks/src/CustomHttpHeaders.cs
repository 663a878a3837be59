/*
 * Names of the custom HTTP headers for request signature and retry count.
 */
namespace UiPath.Orchestrator.Webhooks
{
    public static class CustomHttpHeaders
    {
        public const string RequestSignature = "X-UIPATH-Signature";
        public const string RetryCount = "X-UIPATH-Retry";
    }
}
