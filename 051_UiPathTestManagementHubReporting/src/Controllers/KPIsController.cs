/*
 * Serves read-only KPI figures as JSON under a versioned, project-scoped route. Each action makes
 * one IKPIService call and returns its result with 200 OK. Access needs a signed-in user with
 * Project.Read on the project.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.Reporting.Controllers;

[ApiController]
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[UiAuthorize("IsUser")]
[OAuthAuthorize("Forbidden")]
[Produces("application/json")]
[ProducesResponseType((int)System.Net.HttpStatusCode.OK)]
[ProducesResponseType((int)System.Net.HttpStatusCode.Unauthorized)]
[ProducesResponseType((int)System.Net.HttpStatusCode.InternalServerError)]
[HasPermissionOnProject("Project.Read")]
[EndpointSeverity(Severity.None)]
public class KPIsController : AuthorizableControllerBase<KPIsController>
{
    private readonly IKPIService _kpiService;

    public KPIsController(
        ILogger<KPIsController> logger,
        IKPIService kpiService) : base(logger)
    {
        // A missing registration fails here, at construction, rather than on the first request.
        _kpiService = kpiService ?? throw new ArgumentNullException(nameof(kpiService));
    }

    [HttpGet("coverage")]
    public async Task<ActionResult<KPICoverageDto>> GetCoverageKPI([FromRoute] Guid projectId)
    {
        // projectId is bound from the {projectId} segment of the class-level route template.
        var result = await _kpiService.GetCoverageKPIAsync(projectId);
        return Ok(result);
    }

    [HttpGet("automationrate")]
    public async Task<ActionResult<KPIAutomationRateDto>> GetAutomationRateKPI()
    {
        // Unlike the coverage and defect actions, this one binds no projectId, so the service call
        // receives no arguments.
        var result = await _kpiService.GetAutomationRateKPIAsync();
        return Ok(result);
    }

    [HttpGet("defectstatus")]
    public async Task<ActionResult<Connectors.ConnectorContract.DTOs.KPIConnectorDefectsDto>> GetDefectKPI([FromRoute] Guid projectId)
    {
        // The defect KPI type comes from the connector contract namespace, which is why the return
        // type is fully qualified.
        var result = await _kpiService.GetConnectorDefectsKPIAsync(projectId);
        return Ok(result);
    }
}
