/*
 * Persists one webhook request record asynchronously.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks
{
    public interface IWebhookRequestStore
    {
        Task AppendAsync(WebhookRequest request);
    }
}
