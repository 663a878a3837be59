/*
 * Applies a webhook's authentication to an outgoing HTTP request, asynchronously.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public interface IWebhookAuthenticationHandler
    {
        Task AuthenticateAsync(HttpRequestMessage request);
    }
}
