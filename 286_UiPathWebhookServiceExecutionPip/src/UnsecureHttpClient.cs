/*
 * Same setup as DefaultHttpClient, kept as a distinct type so it can be registered with a handler
 * that accepts any server certificate.
 */
using System.Net.Http;

using Microsoft.Extensions.Options;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public class UnsecureHttpClient : DefaultHttpClient
	{
		public UnsecureHttpClient(HttpClient client, IOptions<WebhookServiceConfig> settings) : base(client, settings)
		{
		}
	}
}
