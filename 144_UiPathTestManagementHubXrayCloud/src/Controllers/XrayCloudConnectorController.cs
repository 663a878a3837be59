/*
 * Serves the Xray Cloud connector's project-scoped, versioned HTTP route. It declares no actions,
 * so any endpoints come from XRayConnectorControllerBase. The constructor only forwards the
 * logger, the Xray Cloud configuration service and the masking service to the base, and the
 * ConnectorType override tells the base which connector it serves.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.XRay.Connector.Controllers;
using UiPath.TestManagementHub.XrayCloud.Connector.Services;

namespace UiPath.TestManagementHub.XrayCloud.Connector.Controllers;

/// <summary>
/// The stacked attributes require the IsLicensedUser and Forbidden policies and
/// ProjectSettings.CRUD on the route's projectId, and declare 403 as a possible response.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize("IsLicensedUser")]
[OAuthAuthorize("Forbidden")]
[ProducesResponseType(StatusCodes.Status403Forbidden)]
[HasPermissionOnProject("ProjectSettings.CRUD")]
public class XrayCloudConnectorController : XRayConnectorControllerBase
{
    public XrayCloudConnectorController(
        ILogger<XrayCloudConnectorController> logger,
        IXrayCloudConfigurationService xrayConfigurationService,
        IMaskingService maskingService)
        : base(logger, xrayConfigurationService, maskingService)
    {
    }
    
    protected override ConnectorType ConnectorType => ConnectorType.XrayCloud;
}
