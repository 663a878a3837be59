using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;

/// <summary>
/// Initializes and returns the one injected OAuth client with the given configuration.
/// </summary>
public class JiraCloudOAuthApiClientFactory(IJiraCloudOAuthApiClient jiraApiClient) : IJiraApiClientFactory
{
    public IJiraApiClient CreateJiraApiClient(JiraConfiguration jiraConfiguration)
    {
        jiraApiClient.Initialize(jiraConfiguration);
        return jiraApiClient;
    }

    public ConnectorType ConnectorType => ConnectorType.Jira;
}
