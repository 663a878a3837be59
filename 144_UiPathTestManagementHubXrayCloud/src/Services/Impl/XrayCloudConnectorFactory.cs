/*
 * Returns one XrayCloudConnector, created once in a static field, to every caller of Get.
 */
using UiPath.TestManagementHub.XRay.Connector;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XrayCloud.Connector.Services.Impl;

public class XrayCloudConnectorFactory : IXRayConnectorFactory
{
    private static readonly XrayCloudConnector connector =new ();

    public XRayConnectorBase Get() => connector;
}
