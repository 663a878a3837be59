/*
 * Supplies an XRayConnectorBase instance through its single Get method.
 */
namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayConnectorFactory
    {
        XRayConnectorBase Get();
    }
}
