/*
 * Abstract ASP.NET Core controller base that serves deprecated create, read, update and delete
 * endpoints for custom field values by handing each call to ICustomFieldValueService. The read
 * actions pass the route id or the query-bound request model straight to the service. Create,
 * Update and UpdateByName first turn the request body into a command with AutoMapper and then
 * attach the operation context before calling the service. Every action has the same sunset filter
 * and a Swagger deprecation note that names its replacement route. The class requires "IsUser",
 * and the four write actions also require "IsLicensedUser".
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// These attributes apply to every action in derived controllers. Each action's own UiAuthorize
/// adds to this policy and does not replace it. ApiController makes the framework return 400 for
/// invalid model state before an action body runs.
/// </summary>
[OAuthAuthorize("TM.CustomFieldValues")]
[ApiController]
[ProducesResponseType(401)]
[ProducesResponseType(400)]
[ProducesResponseType(500)]
[EndpointSeverity(Severity.Low, true)]
[UiAuthorize("IsUser")]
public abstract class CustomFieldValuesControllerBase : AuthorizableControllerBase<CustomFieldValuesControllerBase>
{
    /// <summary>
    /// This field is protected so derived controllers can call the service directly.
    /// </summary>
    protected readonly ICustomFieldValueService _customFieldValueService;

    /// <summary>
    /// This accessor is used only to stamp operation context onto mapped commands through
    /// UseCommandContext.
    /// </summary>
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;
    /// <summary>
    /// This constant and the next hold the same value. Both go into ApiSunsetFilterAttribute's
    /// argument array in cloud, then on-premises order, so changing one deployment's sunset means
    /// editing only that constant.
    /// </summary>
    private const string SunsetTimeCloud = "31st March 2023";
    private const string SunsetTimeOnPremises = "31st March 2023";

    /// <summary>
    /// The constructor is protected because the class is abstract. Only the logger is passed to the
    /// base class, and the other dependencies are kept here.
    /// </summary>
    protected CustomFieldValuesControllerBase(
        ILogger<CustomFieldValuesControllerBase> logger,
        ICustomFieldValueService customFieldValueService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper)
        : base(logger)
    {
        _customFieldValueService = customFieldValueService;
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    /// <summary>
    /// Gets CustomFieldValue by Id.
    /// </summary>
    /// <param name="id">The Id of the CustomFieldValue.</param>
    /// <response code="200">Successfully retrieved CustomFieldValue.</response>
    /// <response code="404">The CustomFieldValue does not exist.</response>
    [HttpGet("{id}")] // No more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}/{id}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<CustomFieldValueDto>> GetById(Guid id)
    {
        // Whatever the service returns is wrapped in a 200 response without any inspection in this
        // action.
        var fieldValueDto = await _customFieldValueService.GetByIdAsync(id);

        return Ok(fieldValueDto);
    }

    [HttpGet] // no more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}/all", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<PagingModelDto<CustomFieldValueDto>>> Get([FromQuery] CustomFieldValueRequestModel request)
    {
        // The service result goes through AsPagingResponse, so callers get a PagingModelDto and
        // not the raw service result.
        var results = await _customFieldValueService.GetAsync(request);

        return Ok(results.AsPagingResponse());
    }

    /// <summary>
    /// Creates a new CustomFieldValue.
    /// </summary>
    /// <param name="create">The CreateCustomFieldValueRequest.</param>
    /// <response code="201">The CustomFieldValue was successfully created.</response>
    [HttpPost] // No more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces("application/json")]
    [Consumes("application/json")]
    [ProducesResponseType(201)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult<CustomFieldValueDto>> Create(
        [FromBody] CreateCustomFieldValueRequest create,
        [FromRoute] Guid projectId)
    {
        // Mapping comes first and context attachment second, so the command already carries the
        // operation context when CreateAsync receives it.
        var command = _mapper.Map<CreateCustomFieldValue>(create).UseCommandContext(_operationContextAccessor);
        var createdDto = await _customFieldValueService.CreateAsync(command);

        // This returns 201 with the created DTO as the body and a Location link to GetById. The
        // projectId from the incoming route is added to the route values so the generated link can
        // include it.
        return CreatedAtAction(
            nameof(GetById),
            new { id = createdDto.Id, projectId = projectId },
            createdDto);
    }

    /// <summary>
    /// Deletes CustomFieldValue by Id.
    /// </summary>
    /// <param name="id">The Id of the CustomFieldValue.</param>
    /// <response code="204">The CustomFieldValue was deleted.</response>
    /// <response code="404">The CustomFieldValue does not exist.</response>
    [HttpDelete("{id}")] // no more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}/{id}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult> Delete(Guid id)
    {
        // Delete sends only the id to the service and returns 204 with no body.
        await _customFieldValueService.DeleteAsync(id);

        return NoContent();
    }


    /// <summary>
    /// Updates an existing CustomFieldValue.
    /// </summary>
    /// <param name="id">The Id of the CustomFieldValue.</param>
    /// <param name="update">The UpdateCustomFieldValueRequest.</param>
    /// <response code="204">The CustomFieldValue was updated.</response>
    /// <response code="404">The CustomFieldValue does not exist.</response>
    [HttpPut("{id}")] // no more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}/{id}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult> Update(Guid id, UpdateCustomFieldValueRequest update)
    {
        // The request body is mapped to a command and given the operation context, the same way
        // Create does it.
        var command = _mapper.Map<UpdateCustomFieldValue>(update).UseCommandContext(_operationContextAccessor);
        // Id is set after mapping, so the route id always wins. For example, if mapping gives Id A
        // and the route has B, the service receives B.
        command.Id = id;

        await _customFieldValueService.UpdateAsync(command);

        return NoContent();
    }


    /// <summary>
    /// Updates an existing CustomFieldValue and CreateOrUpdates the dropdown options.
    /// </summary>
    /// <param name="update">The UpdateCustomFieldValueRequest.</param>
    /// <response code="204">The CustomFieldValue was updated.</response>
    /// <response code="404">The CustomFieldValue does not exist.</response>
    [HttpPut] // No more needed
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/customfielddefinitions/{objectType}/updatebyname", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult> UpdateByName(UpdateCustomFieldValueByNameAndObjectIdRequest update)
    {
        // This route has no id, so the request body fields are the only thing that identifies the
        // target. The UpdateAsync call gets a different command type from the one Update uses.
        var command = _mapper.Map<UpdateCustomFieldValueByNameAndObjectId>(update).UseCommandContext(_operationContextAccessor);
        await _customFieldValueService.UpdateAsync(command);
        return NoContent();
    }
}
