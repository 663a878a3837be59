/*
 * Possible results of one webhook request: successful, failed, dropped or throttled.
 */
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks
{
    public enum WebhookRequestOutcome
    {
        Successful,
        Failed,
        Dropped,
        Throttled,
    }
}
