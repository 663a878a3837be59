/*
 * Builds an Orchestrator client for the current tenant, or returns null when Orchestrator cannot
 * be reached. A blank service URL, or a missing tenant or account key, ends the call early with an
 * information log. Otherwise it fetches an access token for the OrchestratorApiUserAccess scope
 * and an IP-range bypass secret. It then takes the named HttpClient, sets its base address and
 * default headers, and wraps it with a serializer from the serializer factory. Callers must handle
 * the null result.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Clients.ResourceCatalog;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.OrchestratorClient;

internal class OrchestratorClientFactory(
    IHttpClientFactory httpClientFactory,
    IAccessProvider accessProvider,
    IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
    IJsonSerializerFactory jsonSerializerFactory,
    ILogger<OrchestratorClientFactory> logger) : IOrchestratorClientFactory
{
    public async Task<IOrchestratorClient?> GetClientAsync(CancellationToken cancellationToken)
    {
        var orchestratorBaseUrl = await accessProvider.GetResourceUrlAsync("orchestrator", cancellationToken);
        if (string.IsNullOrWhiteSpace(orchestratorBaseUrl))
        {
            logger.LogInformation("No Orchestrator Service URL retrieved.");
            // Assume not available and continue...
            return null;
        }

        var tenantKey = await accessProvider.GetTenantKeyAsync(cancellationToken);
        var accountKey = await accessProvider.GetAccountKeyAsync(cancellationToken);
        if (tenantKey == null || accountKey == null)
        {
            logger.LogInformation("No Tenant or Account Key retrieved.");
            return null;
        }

        // A missing token does not stop client creation; it is passed on as an empty string to
        // AddAuthorization.
        string? accessToken = await accessProvider.GetAccessTokenAsync(["OrchestratorApiUserAccess"],
            cancellationToken: cancellationToken);
        var apiBypassSecret = await ipRangeBypassSecretProvider.GetIpRangeBypassSecretAsync(cancellationToken);
        var httpClient = httpClientFactory.CreateClient("OrchestratorClient");
        // Trimming and then adding one slash makes the base end in exactly one '/'. For example,
        // "…/orchestrator//" becomes "…/orchestrator/". Relative request paths need that slash to
        // extend the base rather than replace its last segment.
        httpClient.BaseAddress = new Uri(orchestratorBaseUrl.TrimEnd('/') + "/");
        httpClient.AddDefaultHeaders(
                tenantKey.ToString()!,
                accountKey.ToString()!,
                accessProvider.IsGatewayIntegrationEnabled(),
                apiBypassSecret)
            .AddAuthorization(accessToken ?? string.Empty);
        return new OrchestratorClient(httpClient, jsonSerializerFactory.Get());
    }
}
