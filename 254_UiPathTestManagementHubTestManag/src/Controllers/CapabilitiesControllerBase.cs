/*
 * Reports which connector capabilities a project has. Each action forwards the route's project id
 * to the connector facade and wraps the answer in a 200 response. The class is abstract and
 * declares no route of its own, so derived controllers supply the route template, the API version
 * and the project permission. At class level it requires the user policy and blocks access through
 * OAuth scopes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize(OAuthScopeNames.Forbidden)]
[ApiController]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Error)]
public abstract class CapabilitiesControllerBase : AuthorizableControllerBase<CapabilitiesControllerBase>
{
    private readonly IConnectorFacade _connectorFacade;

    protected CapabilitiesControllerBase(ILogger<CapabilitiesControllerBase> logger, IConnectorFacade connectorFacade) : base(logger)
    {
        // A null facade fails at construction, so no action ever dereferences a missing dependency
        // mid-request.
        _connectorFacade = connectorFacade ?? throw new ArgumentNullException(nameof(connectorFacade));
    }

    [HttpGet("all")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<Capabilities>> GetAllCapabilitiesOfAProject(Guid projectId)
    {
        var capabilities = await _connectorFacade.GetCapabilitiesByProjectIdAsync(projectId);

        return Ok(capabilities);
    }

    /// <summary>
    /// capabilityType binds from the route segment as a CapabilityType value, and the response
    /// carries only the boolean answer rather than the capability details.
    /// </summary>
    [HttpGet("{capabilityType}/enabled")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<bool>> HasProjectCapability(Guid projectId, CapabilityType capabilityType)
    {
        var hasCapability = await _connectorFacade.HasCapabilityByProjectIdAsync(projectId, capabilityType);

        return Ok(hasCapability);
    }
}
