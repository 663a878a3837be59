using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XrayCloud.Connector.Services;

/// <summary>
/// The Xray Cloud connection settings, as the Xray Cloud controllers use them.
/// </summary>
public interface IXrayCloudConfigurationService : IXRayConfigurationService
{
}
