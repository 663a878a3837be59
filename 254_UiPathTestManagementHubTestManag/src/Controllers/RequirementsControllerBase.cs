/*
 * Exposes requirement operations over HTTP and hands each one to IRequirementService. Read actions
 * pass route, query or body values straight to the service and wrap the result in 200 OK,
 * converting paged results with AsPagingResponse. Write actions build a command, either mapped
 * from the request body by AutoMapper or created empty, then attach the current operation context
 * with UseCommandContext and set the id from the route before calling the service. Every action is
 * guarded by the class-level attributes plus its own project permission, and write actions add an
 * IsLicensedUser requirement. The class is abstract, so derived controllers supply the concrete
 * endpoints that inherit these actions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// These authorization and response attributes apply to every action below, on top of the
/// attributes each action declares.
/// </summary>
[UiAuthorize(new[] { "IsUser" })]
[OAuthAuthorize(new[] { "TM.Requirements" })]
[ApiController]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Error)]
public abstract class RequirementsControllerBase : AuthorizableControllerBase<RequirementsControllerBase>
{
    // Protected so derived controllers can reuse the service, operation context and mapper that
    // the base actions use.
    protected readonly IRequirementService _requirementService;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    protected readonly IMapper _mapper;

    protected RequirementsControllerBase(ILogger<RequirementsControllerBase> logger,
        IRequirementService requirementService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper) : base(logger)
    {
        // Only the service is null-checked at construction; the accessor and mapper are stored
        // without a check.
        _requirementService =
            requirementService ?? throw new ArgumentNullException(nameof(requirementService));
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    [HttpGet("{id}")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<ActionResult<RequirementDto>> GetById(Guid id)
    {
        // There is no not-found branch here; whatever the service returns is wrapped in 200 OK
        // unchanged.
        var requirement = await _requirementService.GetByIdAsync(id);
        return Ok(requirement);
    }

    [HttpGet("{id}/assignedtestcaseids")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(IEnumerable<Guid>), StatusCodes.Status200OK)]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<IEnumerable<Guid>> GetAssignedTestCaseIds(Guid id)
    {
        // Returning the sequence directly lets ASP.NET Core serialize it as a 200 response without
        // an ActionResult wrapper.
        var result = await _requirementService.GetAssignedTestCaseIdsAsync(id);
        return result;
    }

    [HttpPost]
    [Consumes("application/json")]
    [ProducesResponseType(typeof(RequirementDto), 201)]
    [ProducesResponseType(400)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> Create([FromBody] CreateRequirementRequest create)
    {
        // Mapping comes first because UseCommandContext is called on the mapped command and
        // returns it with the current operation context attached.
        var command = _mapper.Map<CreateRequirement>(create).UseCommandContext(_operationContextAccessor);
        var requirement = await _requirementService.CreateAsync(command);
        // The Location header points at GetById, built from the created requirement's Id and
        // ProjectId. Any value the route template does not use is added to the query string
        // instead.
        return CreatedAtAction(nameof(GetById), new { requirement.Id, requirement.ProjectId }, requirement);
    }

    [HttpPut("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> Update(Guid id, [FromBody] UpdateRequirementRequest update)
    {
        // The body maps to the command without the target id, which is taken from the route on the
        // next step.
        var command = _mapper.Map<UpdateRequirement>(update)
            .UseCommandContext(_operationContextAccessor);
        // The route id is set after mapping, so it replaces any Id the mapping produced. The URL,
        // not the body, decides which requirement changes.
        command.Id = id;
        await _requirementService.UpdateAsync(command);
        return NoContent();
    }

    [HttpPatch("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> Patch(Guid id,
        [FromBody] JsonPatchDocument<RequirementDto> patchRequirement)
    {
        // No mapping happens here; the JSON Patch document is passed as-is inside the command, and
        // the service applies the operations.
        var patch = new PatchRequirement()
            .UseCommandContext(_operationContextAccessor);
        patch.Id = id;
        patch.Patch = patchRequirement;
        await _requirementService.PatchAsync(patch);
        return NoContent();
    }

    [HttpDelete("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Delete")]
    public async Task<ActionResult> DeleteAsync(Guid id)
    {
        // Only the route id identifies the requirement; the command otherwise carries just the
        // operation context.
        var delete = new DeleteRequirement()
            .UseCommandContext(_operationContextAccessor);
        delete.Id = id;
        await _requirementService.DeleteAsync(delete);
        return NoContent();
    }

    [HttpPost("delete")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [SwaggerOperation(
        "Use this endpoint to delete multiple requirements.",
        description: "The number of requirements has an upper limit of {MaxObjectCountPerRequest} per request."
        )]
    [HasPermissionOnProject("Requirement.Delete")]
    public async Task<ActionResult> Delete([FromBody] BulkDeleteRequestDto bulkReqPayload)
    {
        // Unlike the single delete, the bulk payload goes straight to the service without a
        // command context. The per-request limit in the Swagger text is not checked in this
        // method. The service's response is returned with 200.
        var response = await _requirementService.BulkDeleteAsync(bulkReqPayload);
        return Ok(response);
    }

    [HttpPost("{id}/assigntestcases")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> AssignTestCases(Guid id, [FromBody]AssignTestCasesToRequirementRequest assignTestCases)
    {
        // The body supplies the test cases to assign, and the route id sets RequirementId
        // afterwards, overriding any mapped value.
        var command = _mapper.Map<AssignTestCasesToRequirement>(assignTestCases).UseCommandContext(_operationContextAccessor);
        command.RequirementId = id;
        await _requirementService.AssignTestCaseAsync(command);
        return NoContent();
    }

    [HttpPost("{id}/unassigntestcases")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> UnAssignTestCases(Guid id,
        [FromBody] UnAssignTestCasesFromRequirementRequest unAssignTestCases)
    {
        // This mirrors AssignTestCases: map, attach context, then take RequirementId from the
        // route before calling the service.
        var command = _mapper.Map<UnAssignTestCasesFromRequirement>(unAssignTestCases)
            .UseCommandContext(_operationContextAccessor);
        command.RequirementId = id;
        await _requirementService.UnassignTestCaseAsync(command);
        return NoContent();
    }
        
    [HttpPost("searchbylabel")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(PagingModel<RequirementDto>), 200)]
    [SwaggerOperation(
        "Use this endpoint to find requirements having given labels.",
        description: "The number of labels has an upper limit of {MaxObjectCountPerRequest} per request."
    )]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<ActionResult<PagingModelDto<RequirementDto>>> GetRequirementsByLabel(
        [FromBody] SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        [FromQuery] PagingSortingRequestModel pagingSortingRequestModel)
    {
        // Labels come from the body and paging and sorting from the query string. The service's
        // paged result is converted by AsPagingResponse before being wrapped in 200.
        var targetObjects = await _requirementService.GetByLabelAsync(searchObjectByLabelsRequestModel, pagingSortingRequestModel);
        return Ok(targetObjects.AsPagingResponse());
    }

    [HttpPost("getbytestexecutionid/{testexecutionId}")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<ActionResult<PagingModel<RequirementByTestExecutionDto>>> GetByTestExecutionAsync(
    [FromRoute] Guid testexecutionId,
    [FromBody] RequirementsByTestExecutionRequestModel request)
    {
        // The route value is written into the body model, so a TestExecutionId sent in the body is
        // ignored.
        request.TestExecutionId = testexecutionId;
        var requirement = await _requirementService.GetByTestExecutionAsync(request);
        return Ok(requirement.AsPagingResponse());
    }

    // Same route template as the POST action above; only the HTTP verb selects between them. This
    // deprecated GET takes paging, sorting and search from the query instead of a body.
    [SwaggerOperation("", description: "Use the POST endpoint instead:- /api/v2/{projectId}/requirements/getbytestexecutionid/{testexecutionId}", isDeprecated: true)]
    [HttpGet("getbytestexecutionid/{testexecutionId}")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<ActionResult<PagingModel<RequirementByTestExecutionDto>>> GetByTestExecutionIdAsync(Guid testexecutionId, [FromQuery] PagingSortingSearchRequestModel pagingSortingSearchRequestModel)
    {
        // The execution id goes to the service as a separate argument instead of inside a request
        // model.
        var requirement = await _requirementService.GetByTestExecutionIdAsync(testexecutionId, pagingSortingSearchRequestModel);
        return Ok(requirement.AsPagingResponse());
    }

    [HttpPost("{id}/unlinkconnector")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [UiAuthorize(new[] { "IsLicensedUser" })]
    [HasPermissionOnProject("Requirement.Create_Edit")]
    public async Task<ActionResult> UnLinkConnector(Guid id,
        [FromBody] UnlinkConnectorRequirementRequest unlinkRequirement)
    {
        // The body maps to an UnlinkRequirement command, and the route id is set on it afterwards,
        // the same pattern as Update.
        var command = _mapper.Map<UnlinkRequirement>(unlinkRequirement)
            .UseCommandContext(_operationContextAccessor);
        command.Id = id;
        await _requirementService.UnlinkAsync(command);
        return NoContent();
    }

}
