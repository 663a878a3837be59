using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.Api;

namespace UiPath.Orchestrator.TenantMigrations.Services;

/// <summary>
/// Posts the response as JSON to the callback address; a refused post throws.
/// </summary>
internal class GlobalWorkflowServiceClient : IGlobalWorkflowServiceClient
{
    public const string HttpClientName = "TENANT_MIGRATIONS_GLOBAL_WORKFLOW_CLIENT";

    private readonly IHttpClientFactory _httpClientFactory;

    public GlobalWorkflowServiceClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task SendResponseAsync(Uri callbackUrl, TenantMigrationResponse response)
    {
        var client = _httpClientFactory.CreateClient(HttpClientName);
        using var content = new StringContent(JsonConvert.SerializeObject(response), Encoding.UTF8, "application/json");
        using var reply = await client.PostAsync(callbackUrl, content);
        reply.EnsureSuccessStatusCode();
    }
}
