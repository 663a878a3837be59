/*
 * Resolves the named HttpClient that pipeline requests go through; its settings come from that
 * name's registration.
 */
using System.Net.Http;

namespace UiPath.Orchestrator.AutomationOps.Pipelines;

public static class HttpClientFactoryExtensions
{
    public static HttpClient GetAutomationOpsPipelinesHttpClient(this IHttpClientFactory clientFactory)
        => clientFactory.CreateClient("AUTOMATIONOPS_S2S_PIPELINES_CLIENT");
}
