/*
 * Builds service-to-service Automation Solutions clients for the current tenant. It takes a named
 * HttpClient, points its base address at the configured service URL with the tenant's account id
 * filled in, and then resolves IAutomationSolutionsClient through the container with that
 * HttpClient.
 */
using Abp.Dependency;
using Abp.MultiTenancy;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

internal class AutomationSolutionsClientFactory : IAutomationSolutionsClientFactory, ISingletonDependency
{
    /// <summary>
    /// Text in ServiceUrl that is replaced with the tenant's account id.
    /// </summary>
    private const string AccountPlaceholder = "{ACCOUNT-PLACEHOLDER}";
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ITenantCache _tenantCache;
    private readonly IUiSession _uiSession;
    private readonly IIocResolver _iocResolver;
    private readonly AutomationSolutionsOptions _automationSolutionsOptions;

    public AutomationSolutionsClientFactory(
        IHttpClientFactory httpClientFactory,
        ITenantCache tenantCache,
        IUiSession uiSession,
        IIocResolver iocResolver,
        IOptions<AutomationSolutionsOptions> automationSolutionsOptions)
    {
        _httpClientFactory = httpClientFactory;
        _tenantCache = tenantCache;
        _uiSession = uiSession;
        _iocResolver = iocResolver;
        _automationSolutionsOptions = automationSolutionsOptions.Value;
    }

    public async Task<IAutomationSolutionsClient> GetS2SClientAsync()
    {
        var client = _httpClientFactory.CreateClient("AUTOMATION_SOLUTIONS_S2S_CLIENT");
        // The tenant comes from the current session, so callers must already be in a tenant
        // context.
        var tenant = await _tenantCache.GetTenantAsync(_uiSession);
        client.BaseAddress = GetServiceUrl(tenant.AccountId);
        // The container matches the anonymous object's property name to the constructor parameter
        // httpClient, so the two names must stay the same.
        return _iocResolver.Resolve<IAutomationSolutionsClient>(new { httpClient = client });
    }

    private Uri GetServiceUrl(string accountId)
    {
        var serviceUrl = _automationSolutionsOptions.ServiceUrl ?? throw new InvalidOperationException("Automation Solutions Service Url is required");
        var url = serviceUrl.Replace(AccountPlaceholder, accountId);
        return new Uri(url.EndsWith("/") ? url : url + "/");
    }
}
