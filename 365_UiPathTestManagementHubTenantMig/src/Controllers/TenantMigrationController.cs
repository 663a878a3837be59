/*
 * Exposes the tenant migration endpoints under api/migration. Each action takes the tenant id and
 * a TenantMigrationRole from the route and passes them, with the request body where there is one,
 * straight to ITenantMigrationProvider. The controller keeps no state of its own. It wraps the
 * provider's response object in an Ok result and does not catch provider exceptions.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.TenantMigration.Controllers;

/// <summary>
/// All endpoints are internal. Calls are made from other services, using specific routes and payloads.
/// </summary>
[ApiController]
[Route("api/migration")]
[MaintenanceExempt]
[OAuthHostAuthorize(new[] { "TM.PartitionMove" })]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.High)]
public class TenantMigrationController : AuthorizableControllerBase<TenantMigrationController>
{
	// Sole dependency, and every action forwards to it.
	private readonly ITenantMigrationProvider _tenantMigrationService;

	public TenantMigrationController(ILogger<TenantMigrationController> logger,
		ITenantMigrationProvider tenantMigrationService)
		: base(logger)
	{
		_tenantMigrationService = tenantMigrationService;
	}

    // Keep route name prefixed to avoid confusion e.g. with similar platform endpoints
    [HttpPost("{tenantId}/compatibility_report/{role}")]
	[ProducesResponseType(201)]
	public async Task<IActionResult> GetCompatibilityReport([FromRoute(Name = nameof(tenantId))] Guid tenantId,
		[FromRoute(Name = nameof(role))] TenantMigrationRole role,
		[FromBody] TenantMigrationRequest request)
	{
		// The role route segment is bound to the TenantMigrationRole enum, so one route serves
		// each role value.
		TenantMigrationCompatibilityResponse result = await _tenantMigrationService.GenerateCompatibilityReportAsync(tenantId, role, request);
		return Ok(result);
	}

	[HttpPost("{tenantId}/pre_maintenance_data_move/{role}")]
	[ProducesResponseType(201)]
	public async Task<IActionResult> PreMaintenanceDataMove([FromRoute(Name = nameof(tenantId))] Guid tenantId,
		[FromRoute(Name = nameof(role))] TenantMigrationRole role,
		[FromBody] TenantMigrationDataMoveRequest request)
	{
		// Takes a TenantMigrationDataMoveRequest body, unlike the report and maintenance routes,
		// which take TenantMigrationRequest.
		TenantMigrationDataMoveResponse result = await _tenantMigrationService.PreMaintenanceDataMoveAsync(tenantId, role, request);
		return Ok(result);
	}

	[HttpPost("{tenantId}/maintenance_mode/{role}")]
	[ProducesResponseType(200)]
	public async Task<IActionResult> SetTenantInMaintenanceMode([FromRoute(Name = nameof(tenantId))] Guid tenantId,
		[FromRoute(Name = nameof(role))] TenantMigrationRole role,
		[FromBody] TenantMigrationRequest request)
	{
		// The provider's result is returned as is; whether it reports success or failure, the HTTP
		// result is Ok.
		TenantMigrationResponse result = await _tenantMigrationService.SetTenantInMaintenanceModeAsync(tenantId, role, request);
		return Ok(result);
	}

	[HttpGet("{tenantId}/properties/{role}")]
	[ProducesResponseType(200)]
	public async Task<IActionResult> GetPeerProperties([FromRoute(Name = nameof(tenantId))] Guid tenantId,
		[FromRoute(Name = nameof(role))] TenantMigrationRole role)
	{
		// The only GET route; it has no body, so only the tenant id and role reach the provider.
		TenantMigrationPropertiesResponse result = await _tenantMigrationService.GetPeerPropertiesAsync(tenantId, role);
		return Ok(result);
	}
}
