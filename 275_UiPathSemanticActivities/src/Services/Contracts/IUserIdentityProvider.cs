using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The access token and the user info of the signed-in user.
    /// </summary>
    internal interface IUserIdentityProvider
    {
        Task<string> GetAccessTokenAsync(CancellationToken token, bool forceRefresh = false);

        Task<UserInfo> GetUserInfoAsync(CancellationToken token, bool forceRefresh = false);
    }
}
