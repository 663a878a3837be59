/*
 * Runs the app's user login over its custom URL protocol. Initialize registers
 * "uipath-clipboard-ai" as a protocol handler for the current executable and subscribes to
 * command-line invocations; callback URIs arriving that way are forwarded to the OIDC client's
 * HandleCallback. Initialize must run before LoginAsync, which throws otherwise. Tokens from a
 * successful login or refresh are stored in a TokenDataCache backed by the persistence service.
 * GetIdentityToken and GetUserInfoAsync read that cache and refresh silently when forced or when
 * the data is due, clearing the cache if the refresh fails. One OIDC client is created lazily by
 * the factory and reused.
 */
using IdentityModel.OidcClient;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using ISemaOidcClient = UiPath.ClipboardAI.Services.Contracts.ISemaOidcClient;
using ServerConfigurationKey = UiPath.Semantic.Activities.Enums.ServerConfigurationKey;

namespace UiPath.ClipboardAI.Services.Auth;

internal class OidcService : IOidcService, IServiceInitializer, IDisposable
{
    public const string Scheme = Protocol + "://";
    public const string Protocol = "uipath-clipboard-ai";
    
    private readonly IWindowsRegistryService _windowsRegistry;
    private readonly TokenDataCache _tokenDataCache;
    private readonly ISemaOidcClientFactory _semaOidcClientFactory;
    private readonly ITaggedLogger _logger;
    

    private ICommandLineDataProvider _commandLine;
    private Contracts.ISemaOidcClient _client;

    /// <summary>
    /// The clock can be replaced so refresh timing can be controlled; by default it returns UTC
    /// time.
    /// </summary>
    internal Func<DateTime> DateTimeNow { get; set; } = () => DateTime.UtcNow;

    public OidcService(IWindowsRegistryService windowsRegistry, ISemaOidcClientFactory oidcClientFactory, ITaggedLoggerFactory loggerFactory, Lazy<IPersistenceService> persistenceService)
    {
        _windowsRegistry = windowsRegistry;
        _tokenDataCache = new TokenDataCache(persistenceService);
        _semaOidcClientFactory = oidcClientFactory;
        _logger = loggerFactory.Create<OidcService>();
    }

    public void Initialize(ServiceInitializerContext context)
    {
        var appInfo = ApplicationStartupData.FromCurrentProcess();
        // The registration result is only logged; initialization goes on whatever it returns.
        var result = _windowsRegistry.RegisterProtocolHandler(appInfo.ApplicationName, appInfo.Path, Protocol);
        _commandLine = context.CommandLine;
        _commandLine.CommandLineInvoked += OnCommandLineInvoked;

        _logger?.Debug?.Write($"Initialized protocol='{Protocol}' path={appInfo.Path} result={result}");
    }

    public async Task<bool> LoginAsync(CancellationToken ct)
    {
        // Without the command-line subscription no callback could reach the client, so the browser
        // wait would only end on cancellation.
        if (_commandLine == null)
        {
            throw new InvalidOperationException($"Service needs to be initialized to handle oidc command line callback");
        }

        var client = GetClient();
        if (client == null)
            return false;

        _logger?.Debug?.Write($"Logging in...");
        var result = await client.LoginAsync(ct);
        if (!result.IsError)
        {
            _logger?.Verbose?.Write("Logging in successful");
            // The cache is updated only on success, so a failed login leaves previously cached
            // tokens in place.
            await _tokenDataCache.UpdateTokenData(result.IdentityToken, result.RefreshToken);
        }
        else
        {
            _logger?.Warning?.Write($"Logging in failed: {result.Error}");
        }

        return !result.IsError;
    }
    public async Task LogoutAsync(CancellationToken ct)
    {
        var client = GetClient();
        if (client == null)
            return;
        _logger?.Debug?.Write($"Logging out...");
        // The local tokens are cleared before the provider logout, so the user is signed out
        // locally even if the browser logout fails or throws.
        await _tokenDataCache.ClearTokenData();
        await client.LogoutAsync(ct);
    }

    public async Task<TokenWithExpiration> GetIdentityToken(bool forceRefresh, CancellationToken ct)
    {
        var token = await SilentRefreshTokensIfRequired(forceRefresh, ct);
        return token?.IdToken;
    }

    public async Task<UserInfo> GetUserInfoAsync(bool forceRefresh, CancellationToken ct)
    {
        var tokenData = await SilentRefreshTokensIfRequired(forceRefresh, ct);
        return tokenData?.UserInfo;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void OnCommandLineInvoked(object sender, CommandLineEventArgs e)
    {
        var oidcCallbackUri = e.CommandLineData.OidcCallbackUri;
        // Only non-null URIs with a different prefix are skipped; a null URI still reaches
        // HandleCallback, where OidcBrowser ignores blank responses.
        if (oidcCallbackUri != null && !oidcCallbackUri.StartsWith(Scheme))
            return; // do nothing, the app might have been invoked by another command line argument handler
        var client = GetClient();
        if (client == null)
            return;
        _logger?.Debug?.Write("Handling oidc callback");
        client.HandleCallback(oidcCallbackUri);
    }

    private async Task<OidcTokenData> SilentRefreshTokensIfRequired(bool forceRefresh, CancellationToken ct)
    {
        var tokenData = await _tokenDataCache.GetTokenData();
        if (tokenData == null)
            return null;
        
        // This reads as "no refresh token, or (not forced and not due)". Without a refresh token
        // the cached data is returned as is, even when forceRefresh is true or the token has
        // expired.
        if (tokenData.RefreshToken == null || !forceRefresh && !tokenData.ShouldRefresh(DateTimeNow()))
        {
            _logger?.Verbose?.Write($"Refreshing token not required");
            return tokenData;
        }

        var client = GetClient();
        if (client == null)
            return null;
        
        _logger?.Debug?.Write($"Refreshing oidc token (force={forceRefresh})");
        var identityTokenResult = await client.RefreshTokenAsync(tokenData.RefreshToken, ct);
        if (identityTokenResult.IsError)
        {
            _logger?.Warning?.Write($"Refresh oidc tokens failed: {identityTokenResult.Error}");
            // A failed refresh clears the cache, so later calls return null until the next
            // successful LoginAsync.
            await _tokenDataCache.ClearTokenData();
            return null;
        }

        // If the provider returns no new refresh token, the old one is kept so later refreshes can
        // still run.
        var newRefreshToken = identityTokenResult.RefreshToken ?? tokenData.RefreshToken;
        return await _tokenDataCache.UpdateTokenData(identityTokenResult.IdentityToken, newRefreshToken);
    }

    private ISemaOidcClient GetClient()
    {
        // If the factory returns null, nothing is stored, and the next call asks the factory
        // again.
        return _client ??= _semaOidcClientFactory.Create();
    }

    private void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        if (_commandLine != null)
        {
            // Unsubscribing stops command-line callbacks from reaching a disposed service.
            _commandLine.CommandLineInvoked -= OnCommandLineInvoked;
        }
    }
}
