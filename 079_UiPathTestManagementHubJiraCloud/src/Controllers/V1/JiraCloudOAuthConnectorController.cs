/*
 * Exposes the Jira Cloud OAuth connector controller as deprecated API version 1.0, open only to
 * callers meeting the IsAdmin policy.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.JiraCloudOAuth.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.JiraCloudOAuth.Connector.Controllers.V1;

/// <summary>
/// The [controller] token resolves to JiraCloudOAuthConnector, the class name without its
/// Controller suffix; ServiceFilter resolves ApiSunsetFilterAttribute from dependency injection, so
/// that filter must be registered there.
/// </summary>
[Route("api/[controller]")]
[ApiVersion("1.0", Deprecated = true)]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
[UiAuthorize("IsAdmin")]
public class JiraCloudOAuthConnectorController : JiraCloudOAuthConnectorControllerBase
{
    /// <summary>
    /// Holds no state of its own and passes each injected service unchanged to the base
    /// constructor.
    /// </summary>
    public JiraCloudOAuthConnectorController(ILogger<JiraCloudOAuthConnectorController> logger,
        IJiraCloudOAuthConfigurationService jiraConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService,
        IMapper mapper) : base(logger, jiraConfigurationService, operationContextAccessor, maskingService, mapper)
    {
    }
}
