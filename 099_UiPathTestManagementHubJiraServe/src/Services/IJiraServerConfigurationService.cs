using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services;

/// <summary>
/// Configuration of the Jira Server connector's connections.
/// </summary>
public interface IJiraServerConfigurationService : IJiraConfigurationService
{
}
