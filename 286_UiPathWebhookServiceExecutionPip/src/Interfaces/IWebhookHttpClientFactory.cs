/*
 * Supplies the HttpClient used to call a given subscriber; disposable.
 */
using System;
using System.Net.Http;

namespace UiPath.WebhookService.ExecutionPipeline.Interfaces
{
	public interface IWebhookHttpClientFactory : IDisposable
	{
		HttpClient GetHttpClient(IWebhookSubscriber webhook);
	}
}
