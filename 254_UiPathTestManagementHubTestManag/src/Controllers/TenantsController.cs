/*
 * Provides host-level endpoints that provision and delete tenants; the endpoints stay reachable
 * during maintenance and are hidden from API explorer output. Both actions build a command, attach
 * the current operation context, log it and pass it to a service. Deletion goes through the tenant
 * service and creation through the provisioning service.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[ApiVersionNeutral]
[OAuthHostAuthorize("TM.Maintenance")]
[MaintenanceExempt]
[Route("api/tenants")]
[ApiController]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Verbose, executeAction: false)]
public class TenantsController : AuthorizableControllerBase<TenantsController>
{
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;
    private readonly ITenantService _tenantService;
    private readonly ITenantProvisioningService _tenantProvisioningService;

    public TenantsController(
        ILogger<TenantsController> logger, 
        IOperationContextAccessor operationContextAccessor, 
        IMapper mapper, 
        ITenantService tenantService,
        ITenantProvisioningService tenantProvisioningService) : base(logger)
    {
        // Each dependency is checked here, so a missing registration fails when the controller is
        // built rather than on first use inside an action.
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _tenantService = tenantService ?? throw new ArgumentNullException(nameof(tenantService));
        _tenantProvisioningService = tenantProvisioningService ?? throw new ArgumentNullException(nameof(tenantProvisioningService));
    }

    [HttpDelete("{id:guid}")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult> DecommissionTenant(Guid id)
    {
        // The command is built from the route id alone. Because of the guid route constraint, a
        // request whose id is not a guid does not match this route and never reaches the action.
        var cmd = new DeleteTenant { Id = id }.UseCommandContext(_operationContextAccessor);
        // The command is interpolated into the log message through its ToString output, so what
        // appears in the log depends on how that type formats itself.
        _logger.LogInformation($"{nameof(DeleteTenant)} {cmd}");
        await _tenantService.DeleteAsync(cmd);
        return NoContent();
    }

    [HttpPost]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult> ProvisionTenant([FromBody] CreateTenantRequest req)
    {
        var cmd = _mapper.Map<CreateTenant>(req).UseCommandContext(_operationContextAccessor);
        _logger.LogInformation($"Provisioning tenant {cmd}");
        var dto = await _tenantProvisioningService.CreateTenantAsync(cmd);
        // CreatedAtAction names ProvisionTenant itself and passes no route values. The service's
        // DTO becomes the 201 response body.
        return CreatedAtAction(nameof(ProvisionTenant), dto);
    }
}
