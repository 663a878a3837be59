/*
 * Like the activities access provider but cancellable, and the token comes back as
 * TokenWithExpiration.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IRobotClientAccessProvider
    {
        Task<TokenWithExpiration> GetAccessTokenAsync(bool refresh, CancellationToken token);

        Task<UserInfo> GetUserInfoAsync(bool refresh, CancellationToken token);
    }
}
