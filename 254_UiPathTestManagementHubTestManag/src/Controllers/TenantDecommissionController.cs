/*
 * Exposes two host-authorized endpoints that decommission or restore a tenant. Each action maps
 * its JSON body to a command with AutoMapper and attaches the current operation context. It then
 * sets the tenant id from the route and passes the command to the decommission service, returning
 * the service's result as 200 OK. The controller is hidden from API explorer output and keeps no
 * state beyond its injected services.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiController]
[OAuthHostAuthorize("TestManagerProvisioning")]
[Route("api/tenantserviceinstances/testmanager")]
[ApiExplorerSettings(IgnoreApi = true)]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Verbose, executeAction: false)]
public class TenantDecommissionController : AuthorizableControllerBase<TenantDecommissionController>
{
    private readonly IMapper _mapper;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ITenantDecommissionService _tenantDecommissionService;

    public TenantDecommissionController(
        IMapper mapper,
        ILogger<TenantDecommissionController> logger,
        IOperationContextAccessor operationContextAccessor,
        ITenantDecommissionService tenantDecommissionService) : base(logger)
    {
        _mapper = mapper;
        _operationContextAccessor = operationContextAccessor;
        _tenantDecommissionService = tenantDecommissionService;
    }

    [HttpDelete("{tenantId}")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Description("Tenant Decommission API, this will be invoked by OMS using specific s2s token")]
    public async Task<ActionResult<TenantDecommissionResponseDto>> DecommissionTenant(Guid tenantId, [FromBody] TenantDecommissionRequestDto tenantDecommissionRequestDto)
    {
        // Mapping runs before the route id is assigned, so the route value set on the next line
        // always replaces any tenant id the mapped body might carry. The command returned by
        // UseCommandContext is the one that is kept and sent on.
        var command = _mapper.Map<DecommissionTenant>(tenantDecommissionRequestDto).UseCommandContext(_operationContextAccessor);
        command.TenantId = tenantId;

        // The service response is returned unchanged. Exceptions from the service are not caught
        // here, so they propagate out of the action.
        var tenantCommissonResponse = await _tenantDecommissionService.DecommissionTenantAsync(command);

        return Ok(tenantCommissonResponse);
    }

    [HttpPost("{tenantId}/restore")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Description("Tenant Restore API, this will be invoked by OMS using specific s2s token")]
    public async Task<ActionResult<TenantDecommissionResponseDto>> RestoreTenant(Guid tenantId, [FromBody] TenantRestoreRequestDto tenantRestoreRequestDto)
    {
        // This follows the same sequence as decommission: the route tenantId wins over the body
        // because it is set after mapping. The restore result reuses the decommission response
        // type.
        var command = _mapper.Map<RestoreTenant>(tenantRestoreRequestDto).UseCommandContext(_operationContextAccessor);
        command.TenantId = tenantId;

        var tenantCommissonResponse = await _tenantDecommissionService.RestoreTenantAsync(command);

        return Ok(tenantCommissonResponse);
    }
}
