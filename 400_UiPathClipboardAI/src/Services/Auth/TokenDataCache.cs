/*
 * Keeps OIDC token data in memory in front of the persistence service. The first GetTokenData call
 * starts one load from the persisted cache, and later calls reuse that task. UpdateTokenData and
 * ClearTokenData replace the task with a completed one before they write or delete the persisted
 * cache, so reads see the new value even while the save is still pending.
 */
using System;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services.Auth;

internal class TokenDataCache
{
  private readonly Lazy<IPersistenceService> _persistenceService;

  /// <summary>
  /// Null until the first read; once set, callers share one load instead of each hitting
  /// persistence.
  /// </summary>
  private Task<OidcTokenData> _tokenDataTask;

  public TokenDataCache(Lazy<IPersistenceService> persistenceServiceResolver)
  {
    _persistenceService = persistenceServiceResolver;
  }

  private IPersistenceService PersistenceService => _persistenceService.Value;

  public Task<OidcTokenData> GetTokenData()
  {
    // The lazy check is not locked, so two simultaneous first calls can each start a load.
    return _tokenDataTask ?? (_tokenDataTask = LoadTokensFromCache());
  }

  public async Task<OidcTokenData> UpdateTokenData(string idToken, string refreshToken)
  {
    var tokenCache = new OidcTokenCache { IdToken = idToken, RefreshToken = refreshToken };
    var tokenData = OidcTokenData.FromCache(tokenCache);

    _tokenDataTask = Task.FromResult(tokenData);
    await PersistenceService.SaveTokenCacheAsync(tokenCache);

    return tokenData;
  }

  public async Task ClearTokenData()
  {
    // After a clear, reads return a completed task holding null and do not reload from
    // persistence.
    _tokenDataTask = Task.FromResult<OidcTokenData>(null);
    await PersistenceService.DeleteTokenCacheAsync();
  }

  private async Task<OidcTokenData> LoadTokensFromCache()
  {
    var orchestratorTokenData = await PersistenceService.GetTokenCacheAsync();
    return OidcTokenData.FromCache(orchestratorTokenData);
  }
}
