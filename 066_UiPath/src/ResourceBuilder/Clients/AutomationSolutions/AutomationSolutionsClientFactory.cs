/*
 * Builds HTTP clients for the Automation Solutions service. GetClient reads the service URL,
 * access token, tenant key and account key from the access provider, and returns null if the URL
 * is blank or either key is missing. The async CreateClient then fetches the IP-range bypass
 * secret, records a TenantInfo in the shared TenantRequests and attaches the access token.
 * GetNotAuthorizedClient reuses the recorded TenantInfo to build a client with the same base
 * address and default headers but no token, so it returns null until an authorized client has been
 * created.
 */
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

public class AutomationSolutionsClientFactory : IAutomationSolutionsClientFactory
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IJsonSerializerFactory _jsonSerializerFactory;
    private readonly ILogger<AutomationSolutionsClientFactory> _logger;
    /// <summary>
    /// Shared tenant records: the async CreateClient pushes to them and GetNotAuthorizedClient
    /// reads from them.
    /// </summary>
    private readonly TenantRequests _tenantRequests;

    /// <summary>
    /// Path segment appended to the service URL to form each client's base address.
    /// </summary>
    private const string AutomationSolutionsApiPrefix = "api";

    public AutomationSolutionsClientFactory(
        IHttpClientFactory httpClientFactory,
        IJsonSerializerFactory jsonSerializerFactory,
        ILogger<AutomationSolutionsClientFactory> logger,
        TenantRequests tenantRequests)
    {
        _httpClientFactory = httpClientFactory;
        _jsonSerializerFactory = jsonSerializerFactory;
        _logger = logger;
        _tenantRequests = tenantRequests;
    }

    public async Task<IAutomationSolutionsClient?> GetClient(
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        CancellationToken cancellationToken = default)
    {
        var automationServiceBaseUrl = await resourceBuilderAccessProvider.GetResourceUrlAsync("automationsolutions", cancellationToken);
        if (string.IsNullOrWhiteSpace(automationServiceBaseUrl))
        {
            _logger.LogInformation("No Automation Solutions Service URL retrieved.");
            return null;
        }

        // The token is requested before the key check, so it is fetched even when the method goes
        // on to return null.
        var accessToken = await resourceBuilderAccessProvider.GetAccessTokenAsync(["AutomationSolutions"], false, cancellationToken);
        var tenantKey = await resourceBuilderAccessProvider.GetTenantKeyAsync(cancellationToken);
        var accountKey = await resourceBuilderAccessProvider.GetAccountKeyAsync(cancellationToken);

        if (tenantKey == null || accountKey == null)
        {
            _logger.LogInformation("No Tenant or Account Key retrieved.");
            return null;
        }

        return await CreateClient(resourceBuilderAccessProvider, ipRangeBypassSecretProvider, automationServiceBaseUrl, accessToken, tenantKey.Value, accountKey.Value, cancellationToken);
    }

    public IAutomationSolutionsClient? GetNotAuthorizedClient()
    {
        // TryPeek reads without removing, so repeated calls reuse the same record. If nothing has
        // been pushed yet, no client can be built.
        if (!_tenantRequests.Requests.TryPeek(out var peek))
        {
            return null;
        }

        var httpClient = CreateClient(peek);

        if (httpClient == null)
        {
            return null;
        }

        return new AutomationSolutionsClient(new ClientConfig(), httpClient,_jsonSerializerFactory.Get());
    }

    private HttpClient CreateClient(TenantInfo tenantInfo)
    {
        var serviceUrl = tenantInfo.AutomationSolutionsUrl.EndsWith('/')
            ? tenantInfo.AutomationSolutionsUrl + string.Join('/', AutomationSolutionsApiPrefix)
            : tenantInfo.AutomationSolutionsUrl + "/" + string.Join('/', AutomationSolutionsApiPrefix);

        var httpClient = _httpClientFactory.CreateClient();
        httpClient.BaseAddress = new Uri(serviceUrl);
        // The keys are sent in their Guid string form, along with the gateway flag and bypass
        // secret carried by the TenantInfo.
        httpClient.AddDefaultHeaders(tenantInfo.TenantKey.ToString(), tenantInfo.AccountKey.ToString(),
            tenantInfo.GatewayIntegrationEnabled, tenantInfo.IpRangeBypassSecret);
        return httpClient;
    }

    private async Task<IAutomationSolutionsClient?> CreateClient(
        IResourceBuilderAccessProvider resourceBuilderAccessProvider,
        IIpRangeBypassSecretProvider ipRangeBypassSecretProvider,
        string automationServiceBaseUrl,
        string accessToken,
        Guid tenantKey,
        Guid accountKey,
        CancellationToken cancellationToken)
    {
        var ipRangeBypassSecret = await ipRangeBypassSecretProvider.GetIpRangeBypassSecretAsync(cancellationToken);

        var tenantInfo = new TenantInfo(tenantKey, accountKey, automationServiceBaseUrl, resourceBuilderAccessProvider.IsGatewayIntegrationEnabled(), ipRangeBypassSecret);
        var httpClient = this.CreateClient(tenantInfo);

        if (httpClient == null)
        {
            return null;
        }

        // The record is pushed before authorization is added and holds no token, so clients later
        // rebuilt from it carry only the default headers.
        _tenantRequests.Requests.Push(tenantInfo);
        httpClient.AddAuthorization(accessToken);

        return new AutomationSolutionsClient(new ClientConfig(), httpClient, _jsonSerializerFactory.Get());
    }
}
