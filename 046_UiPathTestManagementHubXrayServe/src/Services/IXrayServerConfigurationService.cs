using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XrayServer.Connector.Services;

/// <summary>
/// The Xray Server connection settings, as the Xray Server controllers use them.
/// </summary>
public interface IXrayServerConfigurationService : IXRayConfigurationService
{
}
