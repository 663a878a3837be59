using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services.Impl;

/// <summary>
/// Hands out one connector instance; the connector holds no per-connection state.
/// </summary>
public class JiraCloudOAuthConnectorFactory : IJiraConnectorFactory
{
    private static readonly JiraCloudOAuthConnector connector = new();

    public JiraConnectorBase Get() => connector;
}
