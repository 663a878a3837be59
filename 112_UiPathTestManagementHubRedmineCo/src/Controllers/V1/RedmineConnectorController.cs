/*
 * Serves the Redmine connector endpoints under api/RedmineConnector as deprecated API version 1.0,
 * gated by UiAuthorize with IsAdmin and a sunset filter resolved from dependency injection.
 * Request handling comes from the base class.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.Redmine.Connector.Controllers.V1
{
    /// <summary>
    /// The [controller] route token becomes RedmineConnector, taken from the class name without its
    /// Controller suffix.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/[controller]")]
    [UiAuthorize("IsAdmin")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class RedmineConnectorController : RedmineConnectorControllerBase
    {
        /// <summary>
        /// Passes all five injected services to the base class unchanged and in the same order.
        /// </summary>
        public RedmineConnectorController(ILogger<RedmineConnectorController> logger, IRedmineConfigurationService redmineConfigurationService, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService, IRedmineRestService redmineTrackerService) : base(logger, redmineConfigurationService, operationContextAccessor, maskingService, redmineTrackerService)
        {
        }
    }
}
