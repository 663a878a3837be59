/*
 * Returns one static JiraServerConnector shared by every factory instance, so Get always yields
 * the same object.
 */
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraServer.Connector.Services.Impl;

public class JiraServerConnectorFactory : IJiraConnectorFactory {
    private static readonly JiraServerConnector connector = new JiraServerConnector();

    public JiraConnectorBase Get() => connector;
}
