/*
 * Serves the REST endpoints that list, read, create, update and delete the parameters of one
 * object inside a project; the object type and ids come from the route. Every action first awaits
 * ValidateRequestAsync. That method throws when the ParameterizeTests feature flag is off and
 * returns false for an object type with no permission entry. Otherwise it asks the RBAC facade to
 * validate the read or edit permission for the project. A false result ends the action with a bad
 * request before the parameter service is called, and write actions map request bodies into
 * commands stamped with route values.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using CreateParameter = UiPath.TestManagementHub.TestManagement.Abstractions.Commands.CreateParameter;
using UpdateParameter = UiPath.TestManagementHub.TestManagement.Abstractions.Commands.UpdateParameter;
using DeleteParameter = UiPath.TestManagementHub.TestManagement.Abstractions.Commands.DeleteParameter;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// Every route carries projectId, objectType and objectId. The class-level attributes require a
/// user and the TM.TestCases OAuth scope, and each write action adds a licensed-user policy on top.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/{objectType}/{objectId}/[controller]")]
[ApiController]
[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize("TM.TestCases")]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(403)]
[ProducesResponseType(500)]
[EndpointSeverity(Severity.Warning, true)]
public class ParametersController : AuthorizableControllerBase<ParametersController>
{
    /// <summary>
    /// Consulted on every request, because the ParameterizeTests flag gates the whole controller.
    /// </summary>
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IParameterService _parametersService;
    private readonly IRbacFacade _rbacFacade;
    private readonly IMapper _mapper;
    private readonly IOperationContextAccessor _operationContextAccessor;

    /// <summary>
    /// Lists the object types allowed for read actions and the permission each one needs. Only
    /// TestCase is listed, so any other ObjectType value fails validation with a bad request and no
    /// permission check is made.
    /// </summary>
    private static readonly Dictionary<ObjectType, string> ObjectTypeToPermissionMapperRead = new Dictionary<ObjectType, string>
    {
        { ObjectType.TestCase, "TestCase.Read" },
    };
    
    /// <summary>
    /// Has the same shape as the read map but is used by create, update, delete and bulk delete. A
    /// type must be added here for writes on it to pass validation.
    /// </summary>
    private static readonly Dictionary<ObjectType, string> ObjectTypeToPermissionMapperEdit = new Dictionary<ObjectType, string>
    {
        { ObjectType.TestCase, "TestCase.Create_Edit" },
    };


    public ParametersController(ILogger<ParametersController> logger, IFeatureFlagService featureFlagService, IParameterService parametersService, IRbacFacade rbacFacade, IMapper mapper, IOperationContextAccessor operationContextAccessor) : base(logger)
    {
        _featureFlagService = featureFlagService;
        _parametersService = parametersService;
        _rbacFacade = rbacFacade;
        _mapper = mapper;
        _operationContextAccessor = operationContextAccessor;
    }

    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<PagingModelDto<ParameterDto>>> GetAllByObjectId(
        [FromQuery] PagingSortingSearchRequestModel requestModel,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId)
    {
        // Passing true selects the read map. projectId is used only for this permission check,
        // because the service query below is keyed by objectType and objectId.
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, true);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        // Paging, sorting and search options bound from the query string are passed to the service
        // as received, and the result is wrapped by AsPagingResponse.
        var parameters = await _parametersService.GetAllByObjectIdAsync(objectType, objectId, requestModel);
        return Ok(parameters.AsPagingResponse());
    }

    [HttpGet("{id}")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<ParameterDto>> GetById(
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId,
        [FromRoute(Name = "id")] Guid id)
    {
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, true);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        // The lookup passes objectType and objectId along with id, so the parameter is resolved
        // within the owner named in the route.
        var parameter = await _parametersService.GetByIdObjectIdAsync(id, objectType, objectId);
        return Ok(parameter);
    }

    [HttpPost]
    [Produces("application/json")]
    [ProducesResponseType(201)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    public async Task<ActionResult<ParameterDto>> Create(
        [FromBody] CreateParameterRequest createParameterRequest,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId)
    {
        // Passing false selects the edit map, so creating on a TestCase requires
        // TestCase.Create_Edit.
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, false);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        // UseCommandContext attaches the operation context to the mapped command. The route's
        // objectType and objectId are then assigned, overwriting whatever the mapping set for
        // them.
        var createParameter = _mapper.Map<CreateParameter>(createParameterRequest).UseCommandContext(_operationContextAccessor);
        createParameter.ObjectType = objectType;
        createParameter.ObjectId = objectId;
        var parameter = await _parametersService.CreateAsync(createParameter);
        // The location points to GetById using values read from the returned parameter rather than
        // from the route, so it reflects the object and project the service reports.
        return CreatedAtAction("GetById", new { objectType = parameter.ObjectType, objectId = parameter.ObjectId, projectId = parameter.ProjectId, id = parameter.Id }, parameter);
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    public async Task<ActionResult> Delete(
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId)
    {
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, false);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        // The command is built by hand instead of mapped. Only the correlation id is copied from
        // the operation context.
        var deleteParameter = new DeleteParameter { Id = id, ObjectId = objectId, ObjectType = objectType, CorrelationId = _operationContextAccessor.OperationContext.CorrelationId };
        await _parametersService.DeleteAsync(deleteParameter);
        return NoContent();
    }

    [HttpPost("delete")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [SwaggerOperation(
        summary: $"Use this endpoint to delete multiple parameters.",
        description: $"The number of parameters has an upper limit of " + "{MaxObjectCountPerRequest}" + " per request.",
        isDeprecated: false)]
    public async Task<ActionResult> BulkDelete(
        [FromBody] BulkDeleteRequestDto bulkDeleteRequestDto,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId)
    {
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, false);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        // The request body and the route owner go to the service, and the service's response is
        // returned with 200 rather than 204.
        var response = await _parametersService.BulkDeleteAsync(bulkDeleteRequestDto, objectType, objectId);
        return Ok(response);
    }

    [HttpPut("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    public async Task<ActionResult> Update(
        [FromBody] UpdateParameterRequest updateParameterRequest,
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = "objectType")] ObjectType objectType,
        [FromRoute(Name = "objectId")] Guid objectId,
        [FromRoute(Name = "projectId")] Guid projectId)
    {
        var isVaildRequest = await ValidateRequestAsync(objectType, projectId, false);
        if (!isVaildRequest)
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }
        
        // After mapping, the route id, objectType and objectId are assigned onto the command,
        // replacing any values the mapping produced.
        var command = _mapper.Map<UpdateParameter>(updateParameterRequest).UseCommandContext(_operationContextAccessor);
        command.Id = id;
        command.ObjectType = objectType;
        command.ObjectId = objectId;
        await _parametersService.UpdateAsync(command);
        return NoContent();
    }

    /// <summary>
    /// Returns false only for an unsupported object type. A disabled feature flag throws instead of
    /// returning.
    /// </summary>
    private async Task<bool> ValidateRequestAsync(ObjectType objectType, Guid projectId, bool isReadRequest)
    {
        // This runs before the object type check, so with the flag off even an unsupported type
        // produces the not-found exception rather than a bad request.
        if (!_featureFlagService.IsEnabled(Feature.ParameterizeTests))
        {
            throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Parameterize_Tests);
        }

        // Validate objectType
        var result = isReadRequest ? await CheckObjectTypeAndPermissions(ObjectTypeToPermissionMapperRead) : await CheckObjectTypeAndPermissions(ObjectTypeToPermissionMapperEdit);
        return result;

        // Local function for checking object type support and permissions
        async Task<bool> CheckObjectTypeAndPermissions(Dictionary<ObjectType, string> objectTypeToPermissionMapper)
        {
            // For example, a read on TestCase finds TestCase.Read. A type absent from the chosen
            // map returns false here without calling the RBAC facade.
            if (!objectTypeToPermissionMapper.ContainsKey(objectType))
            {
                return false; // Invalid object type
            }

            // Validate permissions
            await _rbacFacade.ValidatePermissions(projectId, [objectTypeToPermissionMapper[objectType]]);
            // The result of ValidatePermissions is not inspected, so reaching this line only means
            // that call completed without throwing.
            return true;
        }
    }
}
