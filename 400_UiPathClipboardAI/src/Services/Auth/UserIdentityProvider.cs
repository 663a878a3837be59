/*
 * Resolves the current user's access token and user info from whichever source is present. When
 * the UIA integration provider reports that it is available, it is the only source asked.
 * Otherwise the robot client is tried first and the OIDC service is the fallback. Token requests
 * also log the token's issuer, but only when it differs from the last issuer logged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services.Auth;

internal class UserIdentityProvider : IUserIdentityProvider
{
  private readonly IUIAIntegrationAccessProvider _uiaIntegrationAccessProvider;
  private readonly IOidcService _oidc;
  private readonly IRobotClientAccessProvider _robotClient;
  private readonly ITaggedLogger _logger;

  /// <summary>
  /// The last issuer written to the log, used to suppress repeats.
  /// </summary>
  private string _issuer;

  public UserIdentityProvider(
      IUIAIntegrationAccessProvider uiaIntegrationAccessProvider,
      IOidcService oidc,
      IRobotClientAccessProvider robotClient,
      ITaggedLoggerFactory loggerFactory)
  {
    _uiaIntegrationAccessProvider = uiaIntegrationAccessProvider;
    _oidc = oidc;
    _robotClient = robotClient;
    _logger = loggerFactory.Create<UserIdentityProvider>();
  }

  public async Task<string> GetAccessTokenAsync(CancellationToken token, bool forceRefresh)
  {
    // When integration is available but returns null, the robot and OIDC sources are not tried.
    var tokenWithExpiration = _uiaIntegrationAccessProvider.IsAvailable
        ? await GetIntegratedAccessTokenAsync(forceRefresh, token)
        : await GetStandaloneAccessTokenAsync(forceRefresh, token);

    Log(tokenWithExpiration?.Issuer);
    return tokenWithExpiration?.Value;
  }

  public async Task<UserInfo> GetUserInfoAsync(CancellationToken token, bool forceRefresh)
  {
    var userInfo = _uiaIntegrationAccessProvider.IsAvailable
        ? await GetIntegratedUserInfoAsync(forceRefresh, token)
        : await GetStandaloneUserInfoAsync(forceRefresh, token);

    return userInfo;
  }

  private async Task<TokenWithExpiration> GetIntegratedAccessTokenAsync(bool forceRefresh, CancellationToken token)
  {
    var tokenWithExpiration = _uiaIntegrationAccessProvider.IsAvailable
        ? await _uiaIntegrationAccessProvider.GetAccessTokenAsync(forceRefresh, token)
        : null;

    if (tokenWithExpiration is not null) _logger.Debug?.Write("Access token retrieved from UIA process successfully");

    return tokenWithExpiration;
  }

  private async Task<TokenWithExpiration> GetStandaloneAccessTokenAsync(bool forceRefresh, CancellationToken token)
  {
    var tokenWithExpiration = await _robotClient.GetAccessTokenAsync(forceRefresh, token);
    // A robot result whose Value is null counts as missing, so OIDC is tried next.
    if (tokenWithExpiration?.Value != null)
    {
      _logger.Debug?.Write("Access token retrieved from Robot successfully");
      return tokenWithExpiration;
    }

    // The OIDC result is returned as is, so a null result or null Value reaches the caller.
    tokenWithExpiration = await _oidc.GetIdentityToken(forceRefresh, token);
    if (tokenWithExpiration?.Value != null)
    {
      _logger.Debug?.Write("Access token retrieved from OIDC successfully");
    }

    return tokenWithExpiration;
  }

  private async Task<UserInfo> GetIntegratedUserInfoAsync(bool forceRefresh, CancellationToken token)
  {
    var userInfo = _uiaIntegrationAccessProvider.IsAvailable
        ? await _uiaIntegrationAccessProvider.GetUserInfoAsync(forceRefresh, token)
        : null;

    if (userInfo is not null) _logger.Debug?.Write("User info retrieved from UIA process successfully");

    return userInfo;
  }

  private async Task<UserInfo> GetStandaloneUserInfoAsync(bool forceRefresh, CancellationToken token)
  {
    var userInfo = await _robotClient.GetUserInfoAsync(forceRefresh, token);
    // For user info, only a null object triggers the fallback to OIDC.
    if (userInfo != null)
    {
      _logger.Debug?.Write("Access token retrieved from Robot successfully");
      return userInfo;
    }

    userInfo = await _oidc.GetUserInfoAsync(forceRefresh, token);
    if (userInfo != null)
    {
      _logger.Debug?.Write("Access token retrieved from OIDC successfully");
      return userInfo;
    }

    return null;
  }

  private void Log(string issuer)
  {
    // The comparison ignores case, so "A" after "a" is not logged again. A null _issuer never
    // matches, so every null issuer is logged, for example "Issuer: " followed by nothing on each
    // call.
    if (_issuer?.Equals(issuer, StringComparison.CurrentCultureIgnoreCase) ?? false)
    {
      return;
    }

    _issuer = issuer;
    _logger?.Debug?.Write($"Issuer: {issuer}");
  }
}
