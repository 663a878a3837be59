/*
 * Implementers produce an EventDto when given an event type string.
 */
namespace UiPath.WebhookService.Model
{
    public interface IWebhookEvent
    {
        EventDto CreateEventDto(string eventType);
    }
}
