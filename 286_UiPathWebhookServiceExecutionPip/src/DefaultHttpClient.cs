/*
 * Wraps an injected HttpClient and applies the configured user agent and timeout to it once, at
 * construction. Expect: 100-continue is turned off, so each POST sends its body along with its
 * headers instead of waiting for a server go-ahead.
 */
using System.Net.Http;

using Microsoft.Extensions.Options;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public class DefaultHttpClient
	{
		protected readonly WebhookServiceConfig _config;

		public HttpClient Client { get; }

		public DefaultHttpClient(HttpClient client, IOptions<WebhookServiceConfig> settings)
		{
			this._config = settings?.Value;

			client.DefaultRequestHeaders.ExpectContinue = false;
			client.DefaultRequestHeaders.UserAgent.ParseAdd(this._config.HttpClientUserAgent);
			client.Timeout = this._config.RequestTimeout;

			this.Client = client;
		}
	}
}
