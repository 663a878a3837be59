using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services
{
    /// <summary>
    /// Configuration of the Jira Cloud basic-auth connector's connections.
    /// </summary>
    public interface IJiraCloudBasicAuthConfigurationService : IJiraConfigurationService
    {
    }
}
