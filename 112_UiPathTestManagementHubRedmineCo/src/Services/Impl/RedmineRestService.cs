/*
 * Fetches the trackers of a Redmine project for the connection form. The request is mapped to a
 * RedmineConfiguration and given either the stored encrypted password or the typed one. That
 * configuration is passed to a client from the factory, and the returned trackers are mapped to
 * DTOs.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    public class RedmineRestService : IRedmineRestService
    {
        protected readonly IServiceUtilities<RedmineRestService> _serviceUtilities;
        protected readonly IRedmineApiClientFactory _redmineApiClientFactory;
        protected readonly IRedmineConfigurationService _redmineConfigurationService;

        public RedmineRestService(IServiceUtilities<RedmineRestService> serviceUtilities, IRedmineApiClientFactory redmineApiClientFactory, IRedmineConfigurationService redmineConfigurationService)
        {
            // These guards make a missing dependency fail at construction rather than on first
            // use.
            _serviceUtilities = serviceUtilities ?? throw new System.ArgumentNullException(nameof(serviceUtilities));
            _redmineApiClientFactory = redmineApiClientFactory ?? throw new System.ArgumentNullException(nameof(redmineApiClientFactory));
            _redmineConfigurationService = redmineConfigurationService ?? throw new System.ArgumentNullException(nameof(redmineConfigurationService));
        }

        public async Task<IEnumerable<RedmineTrackerDto>> GetTrackersAsync(FetchTrackersFromRedmine fetchRedmineTrackers)
        {
            try
            {
                RedmineConfiguration redmineConfiguration = _serviceUtilities.Mapper.Map<RedmineConfiguration>(fetchRedmineTrackers);
                // A password of "***" means the form sent back the masked value, so the
                // connection's stored encrypted password is used instead, and ConnectionId must
                // then name an existing connection.
                if (fetchRedmineTrackers.Password == "***")
                {
                    RedmineConnectionEntity connectionEntity = await this._redmineConfigurationService.GetRedmineConnectionEntityByIdAsync(fetchRedmineTrackers.ConnectionId, false);
                    redmineConfiguration.EncryptedPassword = connectionEntity.Password;
                }
                else
                {
                    // Otherwise the typed plaintext password is handed over through PasswordTask.
                    redmineConfiguration.PasswordTask = Task.Run(() => fetchRedmineTrackers.Password);
                }
                var redmineTrackers = await _redmineApiClientFactory.CreateRedmineApiClient(redmineConfiguration)
                    .GetRedmineTrackersByProjectIdentifierAsync(fetchRedmineTrackers.ProjectIdentifier);
                return _serviceUtilities.Mapper.Map<IEnumerable<RedmineTrackerDto>>(redmineTrackers);
            }
            catch (HttpClientApiException httpClientApiException)
            {
                // HTTP client failures are rethrown as CustomInvalidOperationException with
                // HttpCallFailed, keeping the original message and inner exception, while all
                // other exceptions pass through unchanged.
                throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.HttpCallFailed, httpClientApiException.Message, httpClientApiException);
            }
        }
    }
}
