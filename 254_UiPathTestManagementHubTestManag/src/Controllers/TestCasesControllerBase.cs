/*
 * Abstract ASP.NET Core controller with the HTTP endpoints that read, create, update, delete and
 * search test cases. Each action hands its input to the injected test case service and wraps the
 * service's result in an HTTP response. Update and create actions map their request bodies to
 * commands through AutoMapper. The patch action builds its command directly. All three then attach
 * the current operation context before calling the service. Read actions pass ids or search models
 * to the service as received.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// These attributes apply to every action in this class and in derived controllers. Each action
/// then adds a project permission. The write actions and the batch read also require the
/// licensed-user policy.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.TestCases")]
[ApiController]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(Common.Enums.Severity.High)]
public abstract class TestCasesControllerBase : AuthorizableControllerBase<TestCasesControllerBase>
{
    /// <summary>
    /// Receives every call made by the actions below.
    /// </summary>
    protected readonly ITestCaseService _testCaseService;
    /// <summary>
    /// Only UpdateTestCaseAutomation and Create use the mapper, to turn request models into
    /// commands.
    /// </summary>
    protected readonly IMapper _mapper;
    /// <summary>
    /// Supplies user, correlation and command context, and lets the automation lookup apply a
    /// scoped context change.
    /// </summary>
    protected readonly IOperationContextAccessor _operationContextAccessor;

    protected TestCasesControllerBase(ILogger<TestCasesControllerBase> logger,
        ITestCaseService testCaseService, IOperationContextAccessor operationContextAccessor, IMapper mapper) : base(logger)
    {
        // Only the service is null-checked here; a null accessor or mapper surfaces only when an
        // action first uses it.
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    /// <summary>
    /// Returns test cases by ids
    /// </summary>
    [HttpPost("batch")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<IEnumerable<TestCaseDto>>> GetTestCaseBatch([FromBody] List<Guid> testCaseIds)
    {
        // The id list goes to the service as received; this action itself only returns 200 once
        // the call completes.
        var testCases = await _testCaseService.GetBatchAsync(testCaseIds);
        return Ok(testCases);
    }

    /// <summary>
    /// Returns test case by id
    /// </summary>
    [HttpGet("{id}")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<TestCaseDto>> GetById(Guid id)
    {
        // No context override is applied here, unlike the automation-id lookup below.
        var testCase = await _testCaseService.GetByIdAsync(id);
        return Ok(testCase);
    }

    /// <summary>
    /// Returns test case by automation id
    /// </summary>
    [HttpGet("automation/{id}")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [SapSolManUsage]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<TestCaseDto>> GetTestCaseByAutomationId([FromRoute(Name = "id")] Guid automationId)
    {
        TestCaseDto testCase;
        // The disposable from SetScoped is released when the block ends, so the soft-delete
        // filtering change covers only the lookup awaited inside it.
        using (_operationContextAccessor.SetScoped(ctx => ctx.WithSoftDeleteFilteringDisabled()))
        {
            // The result is assigned inside the block but returned after it, so the response is
            // built once the scope is already released.
            testCase = await _testCaseService.GetByAutomationIdAsync(automationId);
        }
        return Ok(testCase);
    }

    /// <summary>
    /// Update the automation of a test case
    /// </summary>
    [HttpPost("{id}/updateautomation")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [StudioUsage]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult> UpdateTestCaseAutomation(Guid id, [FromBody] UpdateTestCaseAutomationRequest updateTestCaseAutomationRequest)
    {
        // Mapping happens first, and UseCommandContext then stamps the command with the current
        // operation context.
        var command = _mapper.Map<UpdateTestCaseAutomation>(updateTestCaseAutomationRequest).UseCommandContext(_operationContextAccessor);
        // Assigned after mapping, so the route id always wins over any TestCaseId the mapping may
        // have set.
        command.TestCaseId = id;
        await _testCaseService.UpdateTestCaseAutomationAsync(command);

        return NoContent();
    }

    /// <summary>
    /// Creates the test case
    /// </summary>
    [HttpPost]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(201)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [StudioUsage]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult<TestCaseDto>> Create([FromBody] CreateTestCaseRequest createTestCaseRequest)
    {
        var command = _mapper.Map<CreateTestCase>(createTestCaseRequest).UseCommandContext(_operationContextAccessor);
        var testCaseDto = await _testCaseService.CreateAsync(command);
        // Responds 201 with the created DTO, and builds the Location header from GetById using the
        // new id and its projectId.
        return CreatedAtAction(nameof(GetById), new { id = testCaseDto.Id, projectId = testCaseDto.ProjectId }, testCaseDto);
    }

    /// <summary>
    /// Partially update test case
    /// </summary>
    [HttpPatch("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject("TestCase.Create_Edit")]
    public async Task<ActionResult> Patch(Guid id, [FromBody] JsonPatchDocument<TestCaseDto> patch)
    {
        // Built directly rather than through the mapper. UserId is null when the operation context
        // has no user context.
        var command = new Patch<TestCaseDto>
        {
            Id = id, PatchDocument = patch, UserId = _operationContextAccessor.OperationContext.UserContext?.UserId
        }.UseCommandContext(_operationContextAccessor);
        await _testCaseService.PatchAsync(command, false);
        return NoContent();
    }

    /// <summary>
    /// Deletes the test case
    /// </summary>
    [HttpDelete("{id}")]
    [Consumes("application/json")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject("TestCase.Delete")]
    public async Task<ActionResult> Delete(Guid id)
    {
        // Only the correlation id is copied from the operation context; UseCommandContext is not
        // applied to this command.
        var delete = new DeleteTestCase
        {
            Id = id, 
            CorrelationId = _operationContextAccessor.OperationContext.CorrelationId
        };
        await _testCaseService.DeleteAsync(delete);
        return NoContent();
    }

    /// <summary>
    /// Bulk deletes test cases.
    /// </summary>
    [HttpPost("delete")]
    [Consumes("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [SwaggerOperation(
        "Use this endpoint to delete multiple test cases.",
        "The number of test cases has an upper limit of {MaxObjectCountPerRequest} per request."
    )]
    [HasPermissionOnProject("TestCase.Delete")]
    public async Task<ActionResult> Delete([FromBody] BulkDeleteRequestDto bulkReqPayload)
    {
        // The service's result object is returned as the 200 body, whatever it reports for each
        // id.
        var result = await _testCaseService.BulkDeleteAsync(bulkReqPayload);
        return Ok(result);
    }


    /// <summary>
    /// Returns assigned requirement ids by test case id
    /// </summary>
    [HttpGet("{id}/assignedrequirementids")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(IEnumerable<Guid>), 200)]
    [HasPermissionOnProject("TestCase.Read")]
    public Task<IEnumerable<Guid>> GetAssignedRequirementIds(Guid id) =>
        _testCaseService.GetAssignedRequirementIdsAsync(id);

    /// <summary>
    /// Returns test cases having given lables
    /// </summary>
    [HttpPost("searchbylabel")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(PagingModel<TestCaseDto>), 200)]
    [SwaggerOperation(
        "Use this endpoint to find test cases having given labels",
        "The number of labels has an upper limit of {MaxObjectCountPerRequest} per request.")]
    [HasPermissionOnProject("TestCase.Read")]
    public async Task<ActionResult<PagingModelDto<TestCaseDto>>> GetTestCasesByLabel(
        [FromBody] SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel, [FromQuery] PagingSortingRequestModel pagingSortingRequestModel)
    {
        // Label filters come from the body and paging/sorting options from the query string, so
        // both must be supplied in their own places.
        var pagingModel = await _testCaseService.GetByLabelAsync(searchObjectByLabelsRequestModel,
            pagingSortingRequestModel);
        
        // AsPagingResponse converts the service's paging model into the DTO shape returned to the
        // caller.
        return Ok(pagingModel.AsPagingResponse());
    }

    /// <summary>
    /// Returns assigned test sets of a test case
    /// </summary>
    [HttpGet("{id}/assignedtestsets")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(IEnumerable<TestSetDto>), 200)]
    [HasPermissionOnProject("TestSet.Read")]
    public async Task<ActionResult<IEnumerable<TestSetDto>>> GetTestSetsByTestCaseId(Guid id)
    {
        // Guarded by TestSet.Read rather than TestCase.Read, because the response contains test
        // sets.
        var result = await _testCaseService.GetTestSetsByTestCaseIdAsync(id);
        return Ok(result);
    }

    /// <summary>
    /// Returns test sets of a test cases containing one of labels given in request
    /// </summary>
    [HttpPost("testsetsbytestcaselabels")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(IEnumerable<TestSetDto>), 200)]
    [HasPermissionOnProject("TestSet.Read")]
    public async Task<ActionResult<IEnumerable<Guid>>> GetTestSetsByTestCaseLabels(
        [FromBody] SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel)
    {
        // Also guarded by TestSet.Read, since it returns data about test sets found through test
        // case labels.
        var result = await _testCaseService.GetTestSetsByTestCaseLabels(searchObjectByLabelsRequestModel);
        return Ok(result);
    }

    /// <summary>
    /// This API is used on the platform when assigning (linking) test cases as work items to a requirement.
    /// </summary>
    [HttpGet("{id}/assignedrequirements")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(typeof(IEnumerable<RequirementDto>), 200)]
    [HasPermissionOnProject("Requirement.Read")]
    public async Task<ActionResult<IEnumerable<RequirementDto>>> GetRequirementsByTestCaseId(Guid id)
    {
        // Guarded by Requirement.Read because the returned objects are requirements, even though
        // the route is keyed by a test case id.
        var result = await _testCaseService.GetRequirementsByTestCaseIdAsync(id);
        return Ok(result);
    }
}
