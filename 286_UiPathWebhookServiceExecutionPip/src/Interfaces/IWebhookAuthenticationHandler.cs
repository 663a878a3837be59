/*
 * Adds authentication to a fully built request before it is sent.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookAuthenticationHandler
	{
		Task AuthenticateAsync(HttpRequestMessage request);
	}
}
