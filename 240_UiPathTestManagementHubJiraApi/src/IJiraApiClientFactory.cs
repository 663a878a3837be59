/*
 * Builds a Jira client for one configuration and reports which connector type it serves.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.JiraApi
{
    public interface IJiraApiClientFactory
    {
        IJiraApiClient CreateJiraApiClient(JiraConfiguration jiraConfiguration);
        ConnectorType ConnectorType { get; }
    }
}
