using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The access token and user of the UI-automation integration that a host program signs in through.
/// </summary>
internal interface IUIAIntegrationAccessProvider
{
    bool IsAvailable { get; }

    Task<TokenWithExpiration> GetAccessTokenAsync(bool forceRefresh, CancellationToken token);

    Task<UserInfo> GetUserInfoAsync(bool forceRefresh, CancellationToken token);
}
