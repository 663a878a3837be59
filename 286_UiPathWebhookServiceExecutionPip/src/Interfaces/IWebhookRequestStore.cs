/*
 * Persists finished WebhookRequest records, one appended per subscriber delivery.
 */
using System.Threading.Tasks;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookRequestStore
	{
		Task AppendAsync(WebhookRequest request);
	}
}
