using System;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;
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

        /// <summary>
        /// The address of a cloud service's API (the service under the organization, then the relative
        /// address) and the tenant that its requests name; throws when no user is signed in or no
        /// connection settings exist.
        /// </summary>
        protected async Task<(UriBuilder UriBuilder, string TenantId)> GetServiceSettingsAsync(string serviceName, string relativeUrl)
        {
            CheckHasLoggedInUser();
            var settings = await _connectionSettingsService.GetCurrentSettings();
            if (settings is null)
            {
                throw new InvalidOperationException("Cloud settings not available");
            }

            var serviceUrl = OnlineServicesConnectionSettings.GetResourceUrl(settings.GetAppUrl(serviceName), relativeUrl);
            return (new UriBuilder(serviceUrl), settings.TenantId);
        }
    }

    public static class UriBuilderExtensions
    {
        /// <summary>Adds a segment to the address's path, with one slash between them.</summary>
        public static UriBuilder AppendToPath(this UriBuilder uriBuilder, string segment)
        {
            uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/" + (segment ?? string.Empty).TrimStart('/');
            return uriBuilder;
        }
    }
}
