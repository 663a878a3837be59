/*
 * Contract for marking webhook subscribers as failing and checking that state.
 */
namespace UiPath.WebhookService.ExecutionPipeline.Interfaces;

public interface ISubscriberCircuitBreaker
{
    void Open(IWebhookSubscriber subscriber);
    bool IsOpen(IWebhookSubscriber subscriber);
}
