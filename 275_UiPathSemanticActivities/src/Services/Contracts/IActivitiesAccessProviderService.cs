/*
 * Supplies an access token and user info, each call taking a refresh flag.
 */
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IActivitiesAccessProviderService
    {
        Task<string> GetAccessTokenAsync(bool refresh);

        Task<UserInfo> GetUserInfoAsync(bool refresh);
    }
}
