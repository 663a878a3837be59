/*
 * Always returns the same static connector instance, shared by every factory and every service
 * that calls Get.
 */
using UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl;
using UiPath.TestManagementHub.Jira.Connector;
using UiPath.TestManagementHub.Jira.Connector.Services;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Services.Impl
{
    public class JiraCloudBasicAuthConnectorFactory : IJiraConnectorFactory
    {
        private static readonly JiraCloudBasicAuthConnector connector = new();

        public JiraConnectorBase Get() => connector;
    }
}
