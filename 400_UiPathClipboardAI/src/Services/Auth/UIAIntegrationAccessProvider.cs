/*
 * Supplies access tokens and user info in integrated mode and caches one JWT in memory. The cache
 * is seeded on first use from the access token in the operation mode's integration config, and
 * after that only refreshes replace it. Every public read goes through RefreshIfRequiredAsync. It
 * returns the cached token unless a refresh is forced or due, runs one refresh at a time behind a
 * single-slot semaphore, and clears the cache when a refresh fails. Only tokens whose issuer
 * contains ".uipath.com" are returned. GetResourceURL maps scope names to configured URLs.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services.Auth;

internal class UIAIntegrationAccessProvider : IUIAIntegrationAccessProvider, IAccessProvider
{
  /// <summary>
  /// Clock used for every expiry check; it is an internal settable property, so it can be replaced.
  /// </summary>
  internal Func<DateTime> DateTimeNow { get; set; } = () => DateTime.UtcNow;

  private readonly IUIAIntegrationClientService _uiaIntegrationClientService;
  private readonly IOperationModeService _operationModeService;
  private readonly ITaggedLogger _logger;
  private readonly SemaphoreSlim _refreshSemaphoreSlim;

  /// <summary>
  /// Distinguishes "never loaded" from "loaded as null", so a null token is not reseeded from
  /// config.
  /// </summary>
  private bool _isTokenDataInitialized = false;
  private JwtTokenData _tokenData;

  public UIAIntegrationAccessProvider(
      IUIAIntegrationClientService uiaIntegrationClientService,
      IOperationModeService operationModeService,
      ITaggedLoggerFactory loggerFactory)
  {
    _uiaIntegrationClientService = uiaIntegrationClientService;
    _operationModeService = operationModeService;
    _logger = loggerFactory.Create<UIAIntegrationAccessProvider>();
    _refreshSemaphoreSlim = new SemaphoreSlim(1, 1);
  }

  public bool IsAvailable => _uiaIntegrationClientService.IsAvailable;

  public async Task<TokenWithExpiration> GetAccessTokenAsync(bool forceRefresh, CancellationToken token)
  {
    var jwtTokenData = GetTokenDataIfValid(await RefreshIfRequiredAsync(forceRefresh, token));

    return jwtTokenData?.Token;
  }

  public async Task<UserInfo> GetUserInfoAsync(bool forceRefresh, CancellationToken token)
  {
    var jwtTokenData = GetTokenDataIfValid(await RefreshIfRequiredAsync(forceRefresh, token));

    return jwtTokenData?.UserInfo;
  }

  private async Task<JwtTokenData> RefreshIfRequiredAsync(bool forceRefresh, CancellationToken token)
  {
    var currentToken = GetTokenData();
    // This fast path runs without the semaphore.
    if (!forceRefresh && !currentToken.IsRefreshRequired(DateTimeNow()))
    {
      _logger.Debug?.Write("Nothing to refresh. Returning existing access token.");
      return currentToken;
    }

    try
    {
      await _refreshSemaphoreSlim.WaitAsync(token);
    }
    catch (OperationCanceledException ex)
    {
      ex.Trace(TraceEventType.Error);
      // A cancelled wait returns whatever is cached, possibly stale, without refreshing.
      return GetTokenData();
    }

    try
    {
      // Despite its name, this is true when the cached token still needs refreshing after the
      // wait.
      var isTokenRefreshed = GetTokenData().IsRefreshRequired(DateTimeNow());

      // This handles a second caller that queued behind a refresh. If the cached instance changed
      // while it waited and is now current, the new token is returned without another service
      // call, even when forceRefresh is set.
      if (!isTokenRefreshed && currentToken != GetTokenData())
      {
        _logger.Debug?.Write("Nothing to refresh. Returning existing access token.");
        return GetTokenData();
      }

      // The flag tells the client service whether to refresh or just hand back its current token.
      var refresh = forceRefresh || isTokenRefreshed;
      var tokenData = await GetJwtTokenDataInternal(refresh, token);
      SetTokenData(tokenData);
      _logger.Debug?.Write(
        GetTokenData() != null
        ? "Access token refresh successfully."
        : "Token refreshed. Token is null");

      return GetTokenData();
    }
    catch (Exception ex)
    {
      _logger.Exception(ex);
      _logger.Debug?.Write("Unexpected exception while refreshing token. Reset any token data.");
      // Any failure, including cancellation during the service call, empties the cache and yields
      // null.
      SetTokenData(null);

      return null;
    }
    finally
    {
      _refreshSemaphoreSlim.Release();
    }
  }

  private async Task<JwtTokenData> GetJwtTokenDataInternal(bool refresh, CancellationToken token)
  {
    var accessToken = await _uiaIntegrationClientService.GetAccessTokenAsync(refresh, token);
    return accessToken == null ? null : JwtTokenData.Create(accessToken);
  }

  private JwtTokenData GetTokenDataIfValid(JwtTokenData token)
  {
    var issuer = token?.Token?.Issuer;
    // This is a substring check, not a suffix check. A null token, a null issuer or an issuer
    // without that text yields null and is logged.
    if (issuer?.Contains(".uipath.com") == true)
    {
      return token;
    }

    _logger.Debug?.Write($"Invalid issuer. Issuer: {issuer}");
    return null;
  }

  public async Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false)
  {
    // The scope is ignored, and requestRefreshToken becomes forceRefresh.
    var token = await GetAccessTokenAsync(requestRefreshToken, CancellationToken.None);
    return token?.Value;
  }

  public Task<string> GetResourceURL(string scope)
  {
    if ("SemanticProxy".Equals(scope, StringComparison.OrdinalIgnoreCase))
      return Task.FromResult(_operationModeService.IntegrationConfig.SemanticProxyUrl);

    if ("Orchestrator".Equals(scope, StringComparison.OrdinalIgnoreCase))
      return Task.FromResult(_operationModeService.IntegrationConfig.OrchestratorUrl);

    if ("autopilotstudio".Equals(scope, StringComparison.OrdinalIgnoreCase))
      return Task.FromResult(_operationModeService.IntegrationConfig.AutopilotStudioUrl);

    // Scope matching ignores case; an unknown or null scope gives null.
    return Task.FromResult<string>(null);
  }

  private JwtTokenData GetTokenData()
  {
    if (_isTokenDataInitialized)
    {
      return _tokenData;
    }

    _isTokenDataInitialized = true;
    // A null IntegrationConfig or a blank token leaves the cache null, but still marks it
    // initialized.
    _tokenData = string.IsNullOrWhiteSpace(_operationModeService.IntegrationConfig?.AccessToken)
        ? null
        : JwtTokenData.Create(_operationModeService.IntegrationConfig.AccessToken);
    return _tokenData;
  }

  private void SetTokenData(JwtTokenData tokenData)
  {
    _isTokenDataInitialized = true;
    _tokenData = tokenData;
  }
}
