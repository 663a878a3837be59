/*
 * An event the application raises; it can produce its DTO for a given event type.
 */
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Webhooks
{
    public interface IWebhookEvent
    {
        public int? TenantId { get; }

        public WebhookEventDto CreateEventDto(string eventType);
    }
}
