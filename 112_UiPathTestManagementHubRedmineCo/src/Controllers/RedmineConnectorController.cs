/*
 * Exposes the Redmine connector endpoints under a versioned, per-project route, adding
 * licensed-user and project-settings permission checks on top of the base controller. It has no
 * logic of its own: every action comes from RedmineConnectorControllerBase, and the constructor
 * forwards its injected services to it unchanged.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Redmine.Connector.Controllers;

/// <summary>
/// The route takes {projectId} from the URL, and the version 2.0 attribute fills {version}.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize("IsLicensedUser")]
[ProducesResponseType(403)]
[HasPermissionOnProject("ProjectSettings.CRUD")]
public class RedmineConnectorController : RedmineConnectorControllerBase
{
    public RedmineConnectorController(
        ILogger<RedmineConnectorController> logger,
        IRedmineConfigurationService redmineConfigurationService,
        IOperationContextAccessor operationContextAccessor,
        IMaskingService maskingService,
        IRedmineRestService redmineTrackerService) : base(logger, redmineConfigurationService,
        operationContextAccessor, maskingService, redmineTrackerService)
    {
    }
}
