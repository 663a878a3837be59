/*
 * Returns a single SapConnector held in a static field, so every factory instance and every call
 * share that one object.
 */
using UiPath.TestManagementHub.Sap.Connector.Properties;
using UiPath.TestManagementHub.Sap.Connector;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl
{
    public class SapConnectorFactory : ISapConnectorFactory
    {
        private static readonly SapConnector Connector = new SapConnector();

        public SapConnector Get()
        {
            return Connector;
        }
    }
}
