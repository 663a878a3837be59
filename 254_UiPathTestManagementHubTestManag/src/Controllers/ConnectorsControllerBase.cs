/*
 * Provides the connector CRUD and connector-type endpoints that derived controllers inherit; the
 * derived classes supply the route and version. Each write request is mapped by AutoMapper into a
 * command object. The command is stamped with the current operation context through
 * UseCommandContext and then handed to the connector facade, while reads go straight to the
 * facade. Connector types and default configurations come from the module loader service rather
 * than from stored connectors. Default configuration fields pass through the masking service
 * before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[OAuthAuthorize(OAuthScopeNames.Forbidden)]
[ApiController]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Error)]
public abstract class ConnectorsControllerBase : AuthorizableControllerBase<ConnectorsControllerBase>
{
    /// <summary>
    /// Protected so that derived controllers can add their own actions against the same facade.
    /// </summary>
    protected readonly IConnectorFacade _connectorFacade;
    private readonly IConnectorModuleLoaderService _connectorModuleLoaderService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;
    private readonly IMaskingService _maskingService;

    protected ConnectorsControllerBase(
        ILogger<ConnectorsControllerBase> logger,
        IConnectorFacade connectorFacade,
        IConnectorModuleLoaderService connectorModuleLoaderService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper,
        IMaskingService maskingService
        ) : base(logger)
    {
        // Each dependency is null-checked here, so a misconfigured container fails when the
        // controller is built rather than partway through a request.
        _connectorFacade = connectorFacade ?? throw new ArgumentNullException(nameof(connectorFacade));
        _connectorModuleLoaderService = connectorModuleLoaderService ?? throw new ArgumentNullException(nameof(connectorModuleLoaderService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
    }

    [HttpGet("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<ConnectorDto>> GetById(Guid id)
    {
        var connectorDto = await _connectorFacade.GetByIdAsync(id);

        return Ok(connectorDto);
    }

    [HttpGet("{id}/capabilities")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<Capabilities>> GetCapabilitiesForConnection(Guid id)
    {
        var capabilities = await _connectorFacade.GetCapabilitiesByIdAsync(id);

        return Ok(capabilities);
    }

    [HttpPost]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(201)]
    public async Task<ActionResult<ConnectorDto>> Create([FromBody] CreateConnectorRequest createConnectorRequest)
    {
        // Maps the request first and then attaches the operation context, so the facade receives a
        // command that already carries it.
        var createConnector = _mapper
            .Map<CreateConnector>(createConnectorRequest)
            .UseCommandContext(_operationContextAccessor);
        var connectorDto = await _connectorFacade.CreateAsync(createConnector);

        // CreatedAtAction builds the Location header from GetById's route. Id fills {id}, and
        // ProjectId fills the {projectId} segment of the derived route template.
        return CreatedAtAction(nameof(GetById), new { connectorDto.Id, connectorDto.ProjectId }, connectorDto);
    }

    [HttpPut("{id}")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<ConnectorDto>> Update(Guid id, [FromBody] UpdateConnectorRequest updateConnectorRequest)
    {
        var updateConnector = _mapper
            .Map<UpdateConnector>(updateConnectorRequest)
            .UseCommandContext(_operationContextAccessor);
        // The route id is assigned after mapping, so the URL rather than the request body decides
        // which connector is updated.
        updateConnector.Id = id;
        var connectorDto = await _connectorFacade.UpdateAsync(updateConnector);

        return Ok(connectorDto);
    }

    [HttpDelete("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult> Delete(Guid id)
    {
        // Delete needs only the id, so the command is built directly and does not go through the
        // mapper.
        var deleteConnector = new DeleteConnector
        {
            Id = id
        }.UseCommandContext(_operationContextAccessor);

        await _connectorFacade.DeleteAsync(deleteConnector);

        return NoContent();
    }

    [HttpGet("types")]
    [ProducesResponseType(200)]
    public IEnumerable<ConnectorTypeDto> GetTypes()
    {
        return _connectorModuleLoaderService.GetLoadedConnectorTypes();
    }

    [HttpGet("type/{type}/configuration")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public IEnumerable<FormFieldDto> GetConnectorDefaultConfiguration(string type)
    {
        // Surrounding whitespace in the type segment is trimmed before lookup, so " abc " is
        // looked up as "abc"; a null type stays null through the ?. operator.
        var formFieldDtos = _connectorModuleLoaderService.GetConnectorDefaultConfiguration(type?.Trim());

        // Fields go back to the caller only after they pass through the masking service.
        return _maskingService.Mask(formFieldDtos);
    }
}
