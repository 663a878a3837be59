/*
 * Holds the shared custom field definition actions: lookup by id, create, delete, full update and
 * JSON Patch. Reads need only the user policy and the custom field definitions OAuth scope, while
 * every write action also requires the project-settings CRUD permission. Each write is turned into
 * a command that carries the current operation context through UseCommandContext before it reaches
 * the definition service. Derived controllers supply the route and the version.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize(OAuthScopeNames.CustomFieldDefinitions)]
[ApiController]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Error)]
public abstract class CustomFieldDefinitionsControllerBase : AuthorizableControllerBase<CustomFieldDefinitionsControllerBase>
{
    /// <summary>
    /// Protected so that derived controllers can add actions, such as a listing, against the same
    /// service.
    /// </summary>
    protected readonly ICustomFieldDefinitionService _customFieldDefinitionService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;

    protected CustomFieldDefinitionsControllerBase(
        ILogger<CustomFieldDefinitionsControllerBase> logger
        , ICustomFieldDefinitionService customFieldDefinitionService
        , IOperationContextAccessor operationContextAccessor
        , IMapper mapper
    ) : base(logger)
    {

        // Dependencies are stored as given, with no null checks, so a missing registration shows
        // up only when an action first uses it.
        _customFieldDefinitionService = customFieldDefinitionService;
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    [HttpGet("{id}")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<CustomFieldDefinitionDto>> GetById(Guid id)
    {
        var definitionDto = await _customFieldDefinitionService.GetByIdAsync(id);
        return Ok(definitionDto);
    }

    [HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
    [HttpPost]
    [Produces("application/json")]
    [Consumes("application/json")]
    [ProducesResponseType(201)]
    public async Task<ActionResult<CustomFieldDefinitionDto>> Create([FromBody] CreateCustomFieldDefinitionRequest request)
    {
        var command = _mapper
            .Map<CreateCustomFieldDefinition>(request)
            .UseCommandContext(_operationContextAccessor);

        var createdDto = await _customFieldDefinitionService.CreateAsync(command);
        // The anonymous values fill GetById's {id} and the derived route's {projectId} to build
        // the Location header of the 201 response.
        return CreatedAtAction(nameof(GetById), new { createdDto.Id, createdDto.ProjectId }, createdDto);
    }

    [HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
    [HttpDelete("{id}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> Delete(Guid id)
    {
        await _customFieldDefinitionService.DeleteAsync(id);
        return NoContent();
    }

    [HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
    [HttpPut("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> Update(Guid id, UpdateCustomFieldDefinitionRequest request)
    {
        var command = _mapper
            .Map<UpdateCustomFieldDefinition>(request)
            .UseCommandContext(_operationContextAccessor);
        // The route id is assigned after mapping, so it takes precedence over any id the mapped
        // body carried.
        command.Id = id;

        await _customFieldDefinitionService.UpdateAsync(command);
        return NoContent();
    }

    [HasPermissionOnProject(RbacPermissionNameConstants.ProjectSettingsCrud)]
    [HttpPatch("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> Patch(Guid id, [FromBody] JsonPatchDocument<CustomFieldDefinitionDto> patch)
    {
        // Patch skips AutoMapper: the id and the raw JsonPatchDocument are wrapped in a generic
        // Patch command, so the service receives the operations unapplied.
        var command = new Patch<CustomFieldDefinitionDto>
        {
            Id = id,
            PatchDocument = patch
        }.UseCommandContext(_operationContextAccessor);
        await _customFieldDefinitionService.PatchAsync(command);

        return NoContent();
    }
}
