using System;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Orchestrator.Common.Services
{
    /// <summary>
    /// Base of the services that call the cloud APIs of the current connection for the signed-in
    /// user.
    /// </summary>
    public abstract class CloudClientService
    {
        protected readonly ICloudApiClient _apiClient;
        protected readonly IConnectionSettingsService _connectionSettingsService;
        protected readonly IUserOperationsService _userOperationsService;

        protected CloudClientService(ICloudApiClient apiClient, IConnectionSettingsService connectionSettingsService,
            IUserOperationsService userOperationsService)
        {
            _apiClient = apiClient;
            _connectionSettingsService = connectionSettingsService;
            _userOperationsService = userOperationsService;
        }

        /// <summary>Throws when no user is signed in.</summary>
        protected void CheckHasLoggedInUser()
        {
            if (!_userOperationsService.HasLoggedInUser())
            {
                throw new InvalidOperationException("No user is signed in");
            }
        }
    }
}
