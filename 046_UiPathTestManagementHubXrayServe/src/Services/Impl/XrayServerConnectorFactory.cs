/*
 * Returns one shared XrayServerConnector, created once in a static field, so every Get call on
 * every factory instance yields the same object.
 */
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XrayServer.Connector.Services.Impl
{
    public class XrayServerConnectorFactory : IXRayConnectorFactory
    {
        private static readonly XrayServerConnector connector = new();

        public XRayConnectorBase Get()
        {
            return connector;
        }
    }
}
