/*
 * Serves the Xray Cloud connector API by subclassing the shared Xray connector controller, handing
 * its logger, Xray Cloud configuration service and masking service to the base, and reporting
 * XrayCloud as its connector type.
 */
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.XRay.Connector.Controllers;
using UiPath.TestManagementHub.XrayCloud.Connector.Services;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.XrayCloud.Connector.Controllers.V1
{
    /// <summary>
    /// Version 1.0 is flagged deprecated; the [controller] token drops the "Controller" suffix,
    /// giving the route api/XrayCloudConnector.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/[controller]")]
    [UiAuthorize("IsAdmin")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class XrayCloudConnectorController : XRayConnectorControllerBase
    {
        public XrayCloudConnectorController(ILogger<XrayCloudConnectorController> logger, IXrayCloudConfigurationService xrayConfigurationService, IMaskingService maskingService)
            : base(logger, xrayConfigurationService, maskingService)
        {
        }

        /// <summary>
        /// Tells the shared base controller which connector this subclass stands for.
        /// </summary>
        protected override ConnectorType ConnectorType => ConnectorType.XrayCloud;
    }
}
