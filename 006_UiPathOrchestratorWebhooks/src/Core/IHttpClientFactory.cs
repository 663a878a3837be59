/*
 * Supplies the HttpClient to use for a given webhook and is disposable.
 */
using System;
using System.Net.Http;

namespace UiPath.Orchestrator.Webhooks.Core
{
    public interface IHttpClientFactory : IDisposable
    {
        HttpClient GetHttpClient(IWebhook webhook);
    }
}
