/*
 * Returns a RedmineConnector through a factory interface.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Services;

public interface IRedmineConnectorFactory
{
    public RedmineConnector Get();
}
