using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services;

/// <summary>
/// The Jira client that talks to a Jira Server with basic authentication.
/// </summary>
public interface IJiraServerApiClient : IJiraApiClient
{
}
