/*
 * Hands out the single injected basic-auth API client and reinitializes it with the given
 * configuration on every call. Each returned reference is the same instance, carrying the latest
 * configuration.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl
{
    public class JiraCloudBasicAuthApiClientFactory : IJiraApiClientFactory
    {
        private readonly IJiraApiClient _jiraApiClient;

        public JiraCloudBasicAuthApiClientFactory(IJiraCloudBasicAuthApiClient jiraApiClient)
            => _jiraApiClient = jiraApiClient;

        public IJiraApiClient CreateJiraApiClient(JiraConfiguration jiraConfiguration)
        {
            _jiraApiClient.Initialize(jiraConfiguration);
            return _jiraApiClient;
        }

        public ConnectorType ConnectorType => ConnectorType.Jira;
    }
}
