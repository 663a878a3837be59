/*
 * Hands out one shared Redmine API client: each CreateRedmineApiClient call initializes the
 * injected instance with the given configuration and returns it.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.RedmineApi;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    /// <inheritdoc />
    public class RedmineApiClientFactory : IRedmineApiClientFactory
    {
        private readonly IRedmineApiClient _redmineApiClient;

        /// <summary>
        /// Constructor
        /// </summary>
        public RedmineApiClientFactory(IRedmineApiClient redmineApiClient) => _redmineApiClient = redmineApiClient;

        /// <inheritdoc/>
        public IRedmineApiClient CreateRedmineApiClient(RedmineConfiguration redmineConfiguration)
        {
            // Initializing the shared instance replaces whatever configuration an earlier call
            // applied, so callers holding it see the newest settings.
            _redmineApiClient.Initialize(redmineConfiguration);
            return _redmineApiClient;
        }

        /// <inheritdoc/>
        public ConnectorType ConnectorType => ConnectorType.Redmine;
    }
}
