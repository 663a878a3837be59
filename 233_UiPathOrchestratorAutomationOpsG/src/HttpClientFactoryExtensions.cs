/*
 * Gives the governance client its HttpClient, configured wherever the name
 * AUTOMATIONOPS_GOV_CLIENT is registered.
 */
using System.Net.Http;
using Abp.Dependency;

namespace UiPath.Orchestrator.AutomationOps.Governance;

public static class HttpClientFactoryExtensions
{
    public static HttpClient GetAutomationOpsGovHttpClient(this IHttpClientFactory clientFactory)
    {
        return clientFactory.CreateClient("AUTOMATIONOPS_GOV_CLIENT");
    }
}
