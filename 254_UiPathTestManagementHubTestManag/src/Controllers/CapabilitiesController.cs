/*
 * Exposes the version 2.0 capability endpoints under a project-scoped route and requires the
 * Project.Read permission on that project; the actions and the connector lookups come from the
 * base class.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[HasPermissionOnProject("Project.Read")]
public class CapabilitiesController : CapabilitiesControllerBase
{
    public CapabilitiesController(ILogger<CapabilitiesController> logger, IConnectorFacade connectorFacade) : base(logger, connectorFacade)
    {
    }
}
