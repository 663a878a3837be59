/*
 * Service-wide counters for events received and for processed or failed outcomes.
 */
namespace UiPath.WebhookService.Health
{
    public interface IServiceHealth
    {
        void RecordEventReceived();
        void RecordEventProcessed(bool success);
    }
}
