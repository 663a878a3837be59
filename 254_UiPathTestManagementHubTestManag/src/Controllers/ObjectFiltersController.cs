/*
 * Exposes project-scoped HTTP endpoints that read and assign filters attached to an object such as
 * a test set. Each action first looks up the route's object type in a per-action permission map
 * and returns 400 for unmapped types. It then has the RBAC facade validate the mapped permission
 * for the project before delegating to the filter service. Reads return the service result with
 * 200, and assignments return 204.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Interfaces;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// These requirements apply to every action. The assign action additionally carries the
/// IsLicensedUser requirement.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.TestSets")]
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[ApiController]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Info, true)]
public class ObjectFiltersController : AuthorizableControllerBase<ObjectFiltersController>
{
    private readonly IMapper _mapper;
    private readonly IObjectFilterService _objectFilterService;
    private readonly IRbacFacade _rbacFacade;

    /// <summary>
    /// This map also serves as the list of object types the read endpoint supports. Only TestSet is
    /// present, so any other ObjectType is rejected before permissions are checked.
    /// </summary>
    private static readonly Dictionary<ObjectType, string> ObjectTypeToPermissionMapperRead = new()
    {
        {
            ObjectType.TestSet, "TestSet.Read"
        }
    };

    /// <summary>
    /// This map plays the same role for the assign endpoint, mapping each supported type to the
    /// permission needed to change its filter.
    /// </summary>
    private static readonly Dictionary<ObjectType, string> ObjectTypeToPermissionMapperEdit = new()
    {
        {
            ObjectType.TestSet, "TestSet.Create_Edit"
        }
    };

    public ObjectFiltersController(
        IMapper mapper,
        ILogger<ObjectFiltersController> logger,
        IObjectFilterService objectFilterService,
        IRbacFacade rbacFacade) : base(logger)
    {
        _mapper = mapper;
        _objectFilterService = objectFilterService;
        _rbacFacade = rbacFacade;
    }

    /// <summary>
    /// Retrieves filter by object id.
    /// </summary>
    /// <response code="200">Success</response>
    /// <response code="400">If request is not valid.</response>
    /// <response code="403">If user does not have the necessary scope in Identity.</response>
    /// <response code="404">If filter not found.</response>
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HttpGet("{objectType}/{objectId}/{filterType}")]
    public async Task<ActionResult<ObjectFilterDto>> GetObjectFilter(
        [FromRoute(Name = "projectId")] Guid projectId,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "filterType")] FilterType filterType)
    {
        // This guard must run before the dictionary indexer below. Without it, an unsupported type
        // would throw KeyNotFoundException instead of producing a 400 response.
        if (!ObjectTypeToPermissionMapperRead.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        // The filter is only fetched after this permission validation call completes.
        await _rbacFacade.ValidatePermissions(projectId, [ObjectTypeToPermissionMapperRead[objectType]]);
        var result = await _objectFilterService.GetByObjectIdAndFilterTypeAsync(objectId, filterType);
        return Ok(result);
    }

    /// <summary>
    /// Assigns filter to a specific object
    /// </summary>
    /// <response code="204">Success.</response>
    /// <response code="400">If request is not valid.</response>
    /// <response code="403">If user does not have the necessary scope in Identity.</response>
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [HttpPost("{objectType}/{objectId}/assign")]
    public async Task<ActionResult> AssignObjectFilterAsync(
        [FromRoute(Name = "projectId")] Guid projectId,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromBody] CreateObjectFilterRequest create)
    {
        // The route values are written after mapping, so they override anything the mapper copied
        // from the body into ProjectId, ObjectId or ObjectType. The command is built even when the
        // type check below then rejects the request.
        var command = _mapper.Map<AssignObjectFilter>(create);
        command.ProjectId = projectId;
        command.ObjectId = objectId;
        command.ObjectType = objectType;

        // This is the same supported-type guard as the read endpoint, checked against the edit map
        // so the indexer below cannot throw.
        if (!ObjectTypeToPermissionMapperEdit.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        
        await _rbacFacade.ValidatePermissions(projectId, [ObjectTypeToPermissionMapperEdit[objectType]]);
        // The service receives a command whose project, object and type all come from the route.
        await _objectFilterService.AssignObjectFilterAsync(command);
        return NoContent();
    }
}
