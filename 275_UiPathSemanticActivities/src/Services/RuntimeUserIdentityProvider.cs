/*
 * Supplies the access token and user details at run time by handing each call, with its refresh
 * flag, to the injected activities access provider service and returning that service's task
 * unchanged.
 */
namespace UiPath.Semantic.Activities.Services
{
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Services.Contracts;

    internal class RuntimeUserIdentityProvider : IUserIdentityProvider
    {
        private readonly IActivitiesAccessProviderService _activitiesAccessProviderService;

        public RuntimeUserIdentityProvider(IActivitiesAccessProviderService accessProviderService)
        {
            _activitiesAccessProviderService = accessProviderService;
        }

        /// <inheritdoc/>
        public Task<string> GetAccessTokenAsync(CancellationToken token, bool forceRefresh = false)
        {
            // forceRefresh is passed on as the provider's named refresh argument.
            return _activitiesAccessProviderService.GetAccessTokenAsync(refresh: forceRefresh);
        }

        /// <inheritdoc/>
        public Task<UserInfo> GetUserInfoAsync(CancellationToken token, bool forceRefresh = false)
        {
            return _activitiesAccessProviderService.GetUserInfoAsync(forceRefresh);
        }


    }
}
