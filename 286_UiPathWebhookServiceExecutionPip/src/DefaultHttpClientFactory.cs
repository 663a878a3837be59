/*
 * Hands each webhook one of two shared HTTP clients, chosen by the subscriber's AllowInsecureSsl
 * flag, and disposes both when the factory is disposed.
 */
using System;
using System.Net.Http;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class DefaultHttpClientFactory : IWebhookHttpClientFactory, IDisposable
	{
		private readonly HttpClient _defaultInstance;
		private readonly HttpClient _acceptsBadCertsInstance;

		public DefaultHttpClientFactory(DefaultHttpClient defaultInstance, UnsecureHttpClient acceptsBadCertsInstance)
		{

			_defaultInstance = defaultInstance.Client;
			_acceptsBadCertsInstance = acceptsBadCertsInstance.Client;
		}

		public HttpClient GetHttpClient(IWebhookSubscriber webhook)
		{
			// Clients are reused across calls rather than created per request, so every subscriber
			// with the same flag shares one instance.
			return webhook.AllowInsecureSsl
				? _acceptsBadCertsInstance
				: _defaultInstance;
		}

		public void Dispose()
		{
			foreach (var httpClient in new[] { _defaultInstance, _acceptsBadCertsInstance })
			{
				// Errors from cancelling are ignored so that the finally block still disposes each
				// client.
				try { httpClient.CancelPendingRequests(); }
				catch { }
				finally { httpClient.Dispose(); }
			}
		}
	}
}
