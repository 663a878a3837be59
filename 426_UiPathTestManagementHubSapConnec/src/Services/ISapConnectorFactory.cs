/*
 * Contract for getting a SapConnector through a single parameterless Get call.
 */
namespace UiPath.TestManagementHub.Sap.Connector.Services
{
    public interface ISapConnectorFactory
    {
        SapConnector Get();
    }
}
