/*
 * Exposes KPI endpoints for a project under the deprecated 1.0 API version. Each GET action binds
 * the project id from the route, awaits one call on the injected KPI service and returns that
 * result as a 200 JSON response. The service is the controller's only state, so requests are
 * independent and need no call order.
 */
using Asp.Versioning;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Reporting.Controllers.V1;

/// <summary>
/// The [controller] token resolves the base route to api/KPIs, so coverage is served at GET
/// api/KPIs/project/{id}/coverage; every action first passes the sunset service filter and both
/// authorization attributes.
/// </summary>
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[ServiceFilter(typeof(ApiSunsetFilterAttribute))]
[UiAuthorize(nameof(UiPath.TestManagementHub.Common.Authorization.AuthorizationPermissions.IsUser))]
[OAuthAuthorize("Forbidden")]
[ApiController]
[Produces("application/json")]
[ProducesResponseType(StatusCodes.Status200OK)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
public class KPIsController : AuthorizableControllerBase<KPIsController>
{

    #region Private Members

    private readonly IKPIService _kpiService;

    #endregion Private Members

    #region Constructor & Destructor

    public KPIsController(ILogger<KPIsController> logger, IKPIService kpiService) : base(logger)
    {
        // A missing service registration fails here with ArgumentNullException when the controller
        // is built, rather than as a null reference inside an action.
        _kpiService = kpiService ?? throw new ArgumentNullException(nameof(kpiService));
    }

    #endregion Constructor & Destructor

    #region Public Methods

    /// <summary>
    /// With [ApiController], an id segment that does not parse as a Guid is rejected with an
    /// automatic 400 before the action body runs.
    /// </summary>
    [HttpGet("project/{id}/coverage")]
    public async Task<ActionResult<KPICoverageDto>> GetCoverageKPI([FromRoute(Name = "id")] Guid projectId)
    {
        var result = await _kpiService.GetCoverageKPIAsync(projectId);
        return Ok(result);
    }

    [HttpGet("project/{id}/automationrate")]
    public async Task<ActionResult<KPIAutomationRateDto>> GetAutomationRateKPI([FromRoute(Name = "id")] Guid projectId)
    {
        var result = await _kpiService.GetAutomationRateKPIAsync();
        return Ok(result);
    }

    [HttpGet("project/{id}/defectstatus")]
    public async Task<ActionResult<KPIConnectorDefectsDto>> GetDefectKPI([FromRoute(Name = "id")] Guid projectId)
    {
        var result = await _kpiService.GetConnectorDefectsKPIAsync(projectId);
        return Ok(result);
    }

    #endregion Public Methods
}
