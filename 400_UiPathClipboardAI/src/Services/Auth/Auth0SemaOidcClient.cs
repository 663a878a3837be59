/*
 * Wraps an Auth0 OIDC client so that login, logout and token refresh each read the domain and
 * client id from server configuration and build a new client around one shared OidcBrowser. If the
 * configuration is missing, or its Domain or ClientId is blank, the provider is not called: login
 * and refresh return an error result and logout returns UnknownError. After a successful login,
 * the browser tab is sent to the configured post-login page, or closed if there is none. Callbacks
 * passed to HandleCallback go to that same browser, where the pending login is waiting.
 */
using Auth0.OidcClient;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using ISemaOidcClient = UiPath.ClipboardAI.Services.Contracts.ISemaOidcClient;

namespace UiPath.ClipboardAI.Services.Auth;

internal class Auth0SemaOidcClient : ISemaOidcClient
{
    private readonly IDriverBrowserService _driverBrowserService;
    private readonly IDriverAsyncService _driverAsyncService;
    private readonly ITaggedLoggerFactory _taggedLoggerFactory;
    private readonly Lazy<IServerConfigurationService> _serverConfig;

    /// <summary>
    /// Built on first access and then reused, so every client from GetClient, HandleCallback and
    /// Dispose act on the same instance and its remembered tab.
    /// </summary>
    public OidcBrowser Browser => _browser ??= new OidcBrowser(_driverBrowserService, _driverAsyncService, _taggedLoggerFactory);

    private OidcBrowser _browser;

    public Auth0SemaOidcClient(
        IDriverBrowserService driverBrowserService,
        IDriverAsyncService driverAsyncService,
        ITaggedLoggerFactory taggedLoggerFactory,
        Lazy<IServerConfigurationService> configService)
    {
        _driverBrowserService = driverBrowserService;
        _driverAsyncService = driverAsyncService;
        _taggedLoggerFactory = taggedLoggerFactory;
        _serverConfig = configService;
    }

    public async Task<ISemaOidcClient.TokensResult> LoginAsync(CancellationToken ct)
    {
        // The configuration is loaded once and passed to GetClient, so the PostLoginRedirectUrl
        // check below reads the same configuration the client was built from.
        var oidcConfig = await _serverConfig.Value.GetAsync<AuthConfig>(ServerConfigurationKey.AuthConfig, ct);
        var client = await GetClient(ct, oidcConfig);
        if (client == null)
            return GetNoAuthClientTokensResult();

        var result = await client.LoginAsync(null, ct);

        if (!result.IsError)
        {
            // A blank or whitespace-only redirect URL counts as absent, and the tab is closed
            // instead. On a login error the tab is left untouched.
            if (!string.IsNullOrWhiteSpace(oidcConfig.PostLoginRedirectUrl))
            {
                await Browser.TryRedirect(oidcConfig.PostLoginRedirectUrl, ct);
            }
            else
            {
                await Browser.TryClose(ct);
            }
        }

        return new ISemaOidcClient.TokensResult(result.Error, result.IdentityToken, result.RefreshToken);
    }

    public async Task<BrowserResultType> LogoutAsync(CancellationToken ct)
    {
        var client = await GetClient(ct);
        if (client == null)
            return BrowserResultType.UnknownError;
        // The tab is closed only when the logout result is Success; other results are returned
        // unchanged.
        var result = await client.LogoutAsync(false, null, ct);
        if (result == BrowserResultType.Success)
            await Browser.TryClose(ct);

        return result;
    }

    public async Task<ISemaOidcClient.TokensResult> RefreshTokenAsync(string refreshToken, CancellationToken ct)
    {
        var client = await GetClient(ct);
        if (client == null)
            return GetNoAuthClientTokensResult();

        var result = await client.RefreshTokenAsync(refreshToken, null, ct);

        return new ISemaOidcClient.TokensResult(result.Error, result.IdentityToken, result.RefreshToken);
    }

    public void HandleCallback(string response)
    {
        Browser.HandleCallback(response);
    }

    public void Dispose()
    {
        Browser.Dispose();
    }

    private async Task<IAuth0Client> GetClient(CancellationToken ct, AuthConfig oidcConfig = null)
    {
        // Callers that have not already loaded the configuration pass null, so the configuration
        // is fetched here on each call.
        oidcConfig ??= await _serverConfig.Value.GetAsync<AuthConfig>(ServerConfigurationKey.AuthConfig, ct);
        if (!IsValidConfig(oidcConfig))
            return null;

        var options = new Auth0ClientOptions
        {
            Domain = oidcConfig.Domain,
            ClientId = oidcConfig.ClientId,
            RedirectUri = OidcService.Scheme + "callback",
            PostLogoutRedirectUri = OidcService.Scheme + "logout",
            Scope = string.Join(" ", new[] { "openid", "profile", "email", "offline_access" })
        };

        return new SemaAuth0Client(options, Browser);
    }

    private bool IsValidConfig(AuthConfig config) =>
        config != null &&
        !config.Domain.IsNullOrWhiteSpace() &&
        !config.ClientId.IsNullOrWhiteSpace();

    /// <summary>
    /// Empty tokens and a fixed message make the result count as an error for callers such as
    /// OidcService.
    /// </summary>
    private static ISemaOidcClient.TokensResult GetNoAuthClientTokensResult() =>
        new("Error getting auth config", null, null);
}
