/*
 * Entry point for raising webhook events, either immediately or as a deferred trigger.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks
{
    public interface IWebhookEventBus
    {
        Task TriggerImmediateAsync(IWebhookEvent webhookEvent);

        Task TriggerAsync(IWebhookEvent webhookEvent);
    }
}
