/*
 * Pairs each JSON key under WebhookServiceConfig (Target) with the Web.config appSettings key it
 * is read from (Source). The migrator looks up Source and writes Target.
 */
namespace UiPath.WebhookService.Migration
{
    public static class WebhookServiceConfigConstants
    {
        public static (string Target, string Source) RequestTimeout = ("RequestTimeout", "Webhooks.Requests.Timeout");
        public static (string Target, string Source) RetryAfter = ("RetryAfter", "Webhooks.Requests.RetryAfter");
        public static (string Target, string Source) MaxPayloadSize = ("MaxPayloadSize", "Webhooks.Quotas.MaxPayloadSize");
        public static (string Target, string Source) MaxParallelRequests = ("MaxParallelRequests", "Webhooks.Quotas.MaxParallelRequests");
    }
}
