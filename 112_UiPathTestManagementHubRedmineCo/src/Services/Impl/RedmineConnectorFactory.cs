/*
 * Returns one shared RedmineConnector, created once in a static field, from every Get call.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    public class RedmineConnectorFactory : IRedmineConnectorFactory
    {
        private static readonly RedmineConnector connector = new();
        public RedmineConnector Get() => connector;
    }
}
