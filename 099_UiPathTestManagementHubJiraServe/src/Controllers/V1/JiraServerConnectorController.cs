/*
 * Serves the Jira Server connector endpoints under api/jiraconnector as a deprecated 1.0 API,
 * limited to callers passing the IsAdmin authorization and run through the sunset filter. It
 * declares no actions of its own: it hands its injected services to the shared base controller and
 * names its connector type.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.JiraServer.Connector.Controllers.V1
{
    [ApiVersion("1.0", Deprecated = true)]
    [Route("api/jiraconnector")]
    [UiAuthorize(new[] { "IsAdmin" })]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class JiraServerConnectorController : JiraConnectorControllerBase
    {
        public JiraServerConnectorController(ILogger<JiraServerConnectorController> logger, IJiraServerConfigurationService jiraConfigurationService, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService)
        : base(logger, jiraConfigurationService, operationContextAccessor, maskingService)
        {
        }

        // Overrides the base controller's connector type with the fixed value "Jira".
        protected override string ConnectorType => "Jira";
    }
}
