using UiPath.TestManagementHub.JiraApi;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services
{
    /// <summary>
    /// The Jira client that talks to Jira Cloud with a username and an API token.
    /// </summary>
    public interface IJiraCloudBasicAuthApiClient : IJiraApiClient
    {
    }
}
