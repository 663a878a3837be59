/*
 * Initializes the one injected Jira Server API client with the given configuration and returns it,
 * so each call reconfigures that same instance instead of creating a new one.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

public class JiraServerApiClientFactory(IJiraServerApiClient jiraApiClient) : IJiraApiClientFactory {

    private readonly IJiraApiClient _jiraApiClient = jiraApiClient;
    public virtual IJiraApiClient CreateJiraApiClient(JiraConfiguration jiraConfiguration) {
        _jiraApiClient.Initialize(jiraConfiguration);
        return _jiraApiClient;
    }

    public ConnectorType ConnectorType => ConnectorType.Jira;
}
