/*
 * Serves the Jira Cloud basic-auth connector as a deprecated version 1.0, admin-only API
 * controller. It adds no actions of its own: it passes its injected services to
 * JiraConnectorControllerBase and supplies a connector type string.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraCloud.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Controllers.V1
{
    /// <summary>
    /// The [controller] token drops the "Controller" suffix, so the route is
    /// api/JiraCloudBasicAuthConnector. ServiceFilter resolves ApiSunsetFilterAttribute from
    /// dependency injection, so that type must be registered or requests fail.
    /// </summary>
    [ApiVersion("1.0", Deprecated = true)] // marking api as deprecated, prompting api consumers to use next version of the api.
    [Route("api/[controller]")]
    [UiAuthorize("IsAdmin")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class JiraCloudBasicAuthConnectorController : JiraConnectorControllerBase
    {
        public JiraCloudBasicAuthConnectorController(
            ILogger<JiraCloudBasicAuthConnectorController> logger,
            IJiraCloudBasicAuthConfigurationService jiraConfigurationService,
            IOperationContextAccessor operationContextAccessor,
            IMaskingService maskingService) : base(logger, jiraConfigurationService, operationContextAccessor, maskingService)
        {
        }

        /// <summary>
        /// The base class reads this fixed identifier through the override instead of taking it as
        /// a constructor argument.
        /// </summary>
        protected override string ConnectorType => "JiraCloudBasicAuth";
    }
}
