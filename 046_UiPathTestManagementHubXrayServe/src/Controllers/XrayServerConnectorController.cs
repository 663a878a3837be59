/*
 * Exposes the Xray Server connector's HTTP endpoints by reusing the shared Xray controller base
 * and passing it the server-specific configuration service and the masking service. Every route is
 * scoped to a project and API version 2.0. Access requires a licensed user with
 * ProjectSettings.CRUD permission on that project.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.XRay.Connector.Controllers;
using UiPath.TestManagementHub.XrayServer.Connector.Services;

namespace UiPath.TestManagementHub.XrayServer.Connector.Controllers
{
    [Route("api/v{version:apiVersion}/{projectId}/XrayConnector")]
    [ApiVersion("2.0")]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("ProjectSettings.CRUD")]
    public class XrayServerConnectorController : XRayConnectorControllerBase
    {
        public XrayServerConnectorController(ILogger<XrayServerConnectorController> logger, IXrayServerConfigurationService xrayConfigurationService, IMaskingService maskingService) : base(logger, xrayConfigurationService, maskingService)
        {
        }

        /// <summary>
        /// Supplies the XrayServer connector type to the base class, which declares this as an
        /// abstract member.
        /// </summary>
        protected override ConnectorType ConnectorType => ConnectorType.XrayServer;
    }
}
