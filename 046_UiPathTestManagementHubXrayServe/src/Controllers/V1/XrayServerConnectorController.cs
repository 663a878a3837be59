using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.XrayServer.Connector.Services;
using UiPath.TestManagementHub.XRay.Connector.Controllers;
using UiPath.TestManagementHub.XRay.Connector.Services;

namespace UiPath.TestManagementHub.XrayServer.Connector.Controllers.V1;

/// <summary>
/// Version 1.0 is marked deprecated and the sunset filter runs on every action, so callers are told
/// this route is retiring; only admins may reach it.
/// </summary>
[ApiVersion("1.0", Deprecated = true)]
[Route("api/XrayConnector")]
[UiAuthorize("IsAdmin")]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
public class XrayServerConnectorController : XRayConnectorControllerBase
{
    public XrayServerConnectorController(ILogger<XrayServerConnectorController> logger, 
        IXrayServerConfigurationService xrayConfigurationService, IMaskingService maskingService) : base(logger, xrayConfigurationService, maskingService)
    {

    }

    /// <summary>
    /// This is the server connector, so it reports the Xray Server connector type, and shared
    /// base logic treats it as Xray Server.
    /// </summary>
    protected override ConnectorType ConnectorType { get => ConnectorType.XrayServer; }
}
