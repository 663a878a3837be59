/*
 * Marks a payload that is addressed to one webhook subscriber.
 */
namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface ITargetedPayload
	{
		IWebhookSubscriber Target { get; }
	}
}
