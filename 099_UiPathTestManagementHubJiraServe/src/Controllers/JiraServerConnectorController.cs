/*
 * Exposes the Jira Server connector configuration endpoints by reusing
 * JiraConnectorControllerBase, giving it the Jira Server configuration service and a connector
 * type string.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Jira.Connector.Controllers;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraServer.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.JiraServer.Connector.Controllers;

/// <summary>
/// Routes are versioned at 2.0 and scoped to a project id in the path; callers must pass the
/// licensed-user policy and hold ProjectSettings.CRUD on that project, and 403 is the documented
/// refusal.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/jiraconnector")]
[UiAuthorize("IsLicensedUser")]
[ProducesResponseType(StatusCodes.Status403Forbidden)]
[HasPermissionOnProject("ProjectSettings.CRUD")]
public class JiraServerConnectorController(ILogger<JiraServerConnectorController> logger, IJiraServerConfigurationService jiraConfigurationService, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService) : JiraConnectorControllerBase(logger, jiraConfigurationService, operationContextAccessor, maskingService) {
    /// <summary>
    /// The same "Jira" literal is the key the plugin initializer uses for the defect command
    /// handler.
    /// </summary>
    protected override string ConnectorType => "Jira";
}
