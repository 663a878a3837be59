using AutoMapper;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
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
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// The class-level attributes apply to every action, so any signed-in user with the TestSets scope
/// reaches reads. Actions that change data add IsLicensedUser on top, and each action adds its own
/// per-project permission.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.TestSets")]
[ApiController]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Log, true)]
public abstract class TestSetsControllerBase : AuthorizableControllerBase<TestSetsControllerBase>
{
    protected readonly ITestSetService _testSetService;
    protected readonly IOperationContextAccessor _operationContextAccessor;
    protected readonly IMapper _mapper;

    protected TestSetsControllerBase(ILogger<TestSetsControllerBase> logger, ITestSetService testSetService, IOperationContextAccessor operationContextAccessor, IMapper mapper) : base(logger)
    {
        // Construction fails at once if the test set service is missing, since every action
        // depends on it.
        _testSetService = testSetService ?? throw new ArgumentNullException(nameof(testSetService));
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
    }

    /// <summary>
    /// Gets the details of a test set by its id.
    /// </summary>
    /// <param name="id">The test set id.</param>
    /// <returns>The test set details.</returns>
    [HasPermissionOnProject("TestSet.Read")]
    [HttpGet("{id}")]
    [Produces(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestSetDto>> GetById(Guid id)
    {
        var testSet = await _testSetService.GetByIdAsync(id);
        return Ok(testSet);
    }

    /// <summary>
    /// Gets the ids of the test cases assigned to a test set.
    /// </summary>
    /// <param name="id">The test set id.</param>
    /// <returns>Array of ids of the test cases assigned to test set.</returns>
    [HasPermissionOnProject("TestSet.Read")]
    [HttpGet("{id}/assignedtestcaseids")]
    [Produces(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<IEnumerable<Guid>>> GetAssignedTestCaseIds(Guid id)
    {
        var assignedTestCaseIds = await _testSetService.GetAssignedTestCaseIdsAsync(id);
        return Ok(assignedTestCaseIds);
    }

    /// <summary>
    /// Creates a test set from the given model data.
    /// </summary>
    /// <param name="createTestSetRequest">The request containing the test set data.</param>
    /// <returns>The details of the created test set.</returns>
    [HasPermissionOnProject("TestSet.Create_Edit")]
    [HttpPost]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status201Created)]
    public async Task<ActionResult> Create([FromBody] CreateTestSetRequest createTestSetRequest)
    {
        var command = _mapper.Map<CreateTestSet>(createTestSetRequest).UseCommandContext(_operationContextAccessor);
        var testSet = await _testSetService.CreateAsync(command);
        // ProjectId is passed along with Id so that a project-scoped route to GetById can still be
        // resolved when the Location header is built. If a route value is missing, link generation
        // fails.
        return CreatedAtAction(nameof(GetById), new { testSet.Id, testSet.ProjectId }, testSet);
    }

    /// <summary>
    /// Updates the test set with the given id.
    /// Fields to be updated are to be specified in the request.
    /// </summary>
    /// <param name="id">The test set id.</param>
    /// <param name="updateTestSetRequest">The request with fields to be updated.</param>
    /// <returns>The updated details of the test set.</returns>
    [HttpPut("{id}")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [HasPermissionOnProject("TestSet.Create_Edit")]
    public async Task<ActionResult<TestSetDto>> Update(Guid id, [FromBody] UpdateTestSetRequest updateTestSetRequest)
    {
        // UserContext can be null here, in which case the user id in the log is empty rather than
        // throwing.
        _logger.LogDebug($"{nameof(Update)} {updateTestSetRequest}, UpdatedBy: {_operationContextAccessor.OperationContext.UserContext?.UserId}");

        // The route id is written after mapping, so it always wins over any id the body may carry.
        // The command context is attached before the service call so the change is recorded
        // against the current user.
        var command = _mapper.Map<UpdateTestSet>(updateTestSetRequest);
        command.Id = id;
        command.UseCommandContext(_operationContextAccessor);

        await _testSetService.UpdateAsync(command);
        return NoContent();
    }

    /// <summary>
    /// Updates the test set with the given id.
    /// Fields to be updated are to be specified in the request.
    /// </summary>
    /// <param name="id">The id of the test set.</param>
    /// <param name="patchTestSet">The patch document containing the fields to be updated.</param>
    /// <returns>No Content with status code 204</returns>
    [HttpPatch("{id}")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestSet.Create_Edit")]
    public async Task<ActionResult> Patch(Guid id, [FromBody] JsonPatchDocument<TestSetDto> patchTestSet)
    {
        // The route id and the raw patch document are sent together. Applying the operations to
        // the stored test set is left to the service.
        var patch = new Patch<TestSetDto>
        {
            Id = id,
            PatchDocument = patchTestSet,
        }.UseCommandContext(_operationContextAccessor);

        await _testSetService.PatchAsync(patch, false);
        return NoContent();
    }

    /// <summary>
    /// Deletes the test set identified by id.
    /// </summary>
    /// <param name="id">The id of the test set to delete.</param>
    /// <returns>No Content with status code 204</returns>
    [HttpDelete("{id}")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [HasPermissionOnProject("TestSet.Delete")]
    public async Task<ActionResult> Delete(Guid id)
    {
        // The command is fully built, context included, before it is logged, so the log shows
        // exactly what goes to the service.
        var deleteTestSet = new DeleteTestSet { Id = id }.UseCommandContext(_operationContextAccessor);

        _logger.LogDebug($"{nameof(Delete)} {deleteTestSet}, DeletedBy: {_operationContextAccessor.OperationContext.UserContext?.UserId}");
        await _testSetService.DeleteAsync(deleteTestSet);
        return NoContent();
    }

    /// <summary>
    /// Deletes multiple test sets identified by ids passed in the request.
    /// </summary>
    /// <remarks>
    /// The number of test sets has an upper limit of {MaxObjectCountPerRequest} per request.
    /// </remarks>
    /// <param name="bulkReqPayload">Array of ids test set ids to delete.</param>
    /// <returns>Array containing details of test sets with status of each deletion whether it was successful or not. </returns>
    [HttpPost("delete")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestSet.Delete")]
    [SwaggerOperation("Use this endpoint to delete multiple test sets.", "The number of test sets has an upper limit of {MaxObjectCountPerRequest} per request.", false)]
    public async Task<ActionResult> Delete([FromBody] BulkDeleteRequestDto bulkReqPayload)
    {
        // The response is 200 with one outcome per requested id, so a caller has to check each
        // entry instead of relying on the status code.
        var result = await _testSetService.BulkDeleteAsync(bulkReqPayload);
        return Ok(result);
    }

    /// <summary>
    /// Assigns test cases to a given test set.
    /// </summary>
    /// <param name="id">The id of the test set to which the test cases are being assigned.</param>
    /// <param name="assignTestCaseIds">An array of ids of the test cases being assigned.</param>
    [HttpPost("{id}/assigntestcases")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestSet.Create_Edit")]
    public async Task<ActionResult> AssignTestCases(Guid id, [FromBody] Guid[] assignTestCaseIds)
    {
        _logger.LogDebug($"{nameof(AssignTestCases)} {id}, {assignTestCaseIds}, CreatedBy: {_operationContextAccessor.OperationContext.UserContext?.UserId}");

        // The test set id comes from the route and the test case ids come from the body. Both go
        // to the service as one command, together with the caller's context.
        var assignTestCaseToTestSet = new AssignTestCasesToTestSet { TestSetId = id, TestCaseIds = assignTestCaseIds }.UseCommandContext(_operationContextAccessor);
        await _testSetService.AssignTestCaseAsync(assignTestCaseToTestSet);
        return NoContent();
    }

    /// <summary>
    /// UnAssigns test cases to a given test set.
    /// </summary>
    /// <param name="id">The id of the test set to unassign</param>
    /// <param name="unassignTestCaseIds">An array of ids of the test cases being unassigned.</param>
    [HttpPost("{id}/unassigntestcases")]
    [UiAuthorize("IsLicensedUser")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestSet.Create_Edit")]
    public async Task<ActionResult> UnAssignTestCases(Guid id, [FromBody] Guid[] unassignTestCaseIds)
    {
        _logger.LogDebug($"{nameof(UnAssignTestCases)} {id}, {unassignTestCaseIds}, By: {_operationContextAccessor.OperationContext.UserContext?.UserId}");

        // This mirrors assignment. The route supplies the test set and the body lists the test
        // cases to detach.
        var unAssignTestCasesFromTestSet = new UnAssignTestCasesFromTestSet { TestSetId = id, TestCaseIds = unassignTestCaseIds }.UseCommandContext(_operationContextAccessor);
        await _testSetService.UnAssignTestCaseAsync(unAssignTestCasesFromTestSet);
        return NoContent();
    }

    /// <summary>
    /// Triggers execution of a test set.
    /// </summary>
    /// <param name="testSetId">The id of the test set to be executed.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="executionType">The type of execution.</param>
    /// <returns>Details about the queued test set execution - execution id and status. </returns>
    protected async Task<ActionResult<TestExecutionDto>> StartExecute(Guid testSetId, Guid projectId, ExecutionType executionType = ExecutionType.Manual)
    {
        // This method is protected and carries no route, so a derived controller decides how it is
        // exposed. ExecutionType is Manual unless that controller passes another value.
        var executeTestSet = new ExecuteTestSet { Id = testSetId, ExecutionType = executionType }.UseCommandContext(_operationContextAccessor);
        _logger.LogDebug($"{nameof(StartExecute)} {executeTestSet}, By: {_operationContextAccessor.OperationContext.UserContext?.UserId}");
        var testExecution = await _testSetService.StartExecuteAsync(executeTestSet);
        // The controller name is passed without its "Controller" suffix because MVC routing
        // matches on that short name. The Location header points at the execution, not the test
        // set. Its Id and ProjectId fill the route values of that GetById action.
        return CreatedAtAction("GetById", "TestExecutionsController".Replace("Controller", string.Empty), new { testExecution.Id, testExecution.ProjectId }, testExecution);
    }

    /// <summary>
    /// Gets TestSets with given labels or satisfying given label criteria defined in Lucene syntax.
    /// </summary>
    /// <remarks>
    /// The number of labels has an upper limit of {MaxObjectCountPerRequest} per request.
    /// </remarks>
    /// <param name="searchObjectByLabelsRequestModel">The request model containing the details about labels to filter.</param>
    /// <returns>Returns paginated list of test sets.</returns>
    [HasPermissionOnProject("TestSet.Read")]
    [HttpPost("searchbylabel")]
    [Consumes(System.Net.Mime.MediaTypeNames.Application.Json)]
    [Produces(System.Net.Mime.MediaTypeNames.Application.Json)]
    [SwaggerOperation("Use this endpoint to find test sets having given labels.", "The number of labels has an upper limit of {MaxObjectCountPerRequest} per request.", false)]
    [ProducesResponseType(typeof(PagingModel<TestSetDto>), StatusCodes.Status200OK)]
    public async Task<ActionResult<PagingModelDto<TestSetDto>>> GetTestSetsByLabel([FromBody] SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        [FromQuery] PagingSortingRequestModel pagingSortingRequestModel)
    {
        var testSets = await _testSetService.GetByLabelAsync(searchObjectByLabelsRequestModel, pagingSortingRequestModel);
        // The service result is turned into the paging response shape here, so the body carries
        // the page of items and its paging data rather than a bare list.
        return Ok(testSets.AsPagingResponse());
    }
}
