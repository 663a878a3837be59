/*
 * Supplies an AI Fabric access token value and its user info from one cached parsed JWT. Both
 * public methods share one internal method, which returns null when the provider is missing or not
 * initialized, or when a fetch yields null. A new token is fetched when the caller asks for a
 * refresh or the cached token's own check calls for one.
 */
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services;

internal class ActivitiesAccessProviderService : IActivitiesAccessProviderService
{
    private readonly IAccessProviderService _accessProviderService;
    private JwtTokenData _cachedToken;

    public ActivitiesAccessProviderService(IAccessProviderService accessProviderService)
    {
        _accessProviderService = accessProviderService;
    }

    public async Task<string> GetAccessTokenAsync(bool refresh) =>
        (await GetAccessTokenInternalAsync(refresh))?.Token?.Value;

    public async Task<UserInfo> GetUserInfoAsync(bool refresh) =>
        (await GetAccessTokenInternalAsync(refresh))?.UserInfo;

    private async Task<JwtTokenData> GetAccessTokenInternalAsync(bool refresh)
    {
        if (_accessProviderService?.IsInitialized != true)
        {
            return null;
        }

        // The cache is replaced only after a non-null fetch. A failed fetch therefore returns null
        // but keeps the previous token cached for later calls.
        if (refresh || _cachedToken.IsRefreshRequired())
        {
            var accessToken = await _accessProviderService.GetAiFabricAccessTokenAsync(true);
            if (accessToken == null)
            {
                return null;
            }

            _cachedToken = JwtTokenData.Create(accessToken);
        }

        return _cachedToken;
    }
}
