using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Enums;
using ITestCaseLogService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
///     This controller exposes all the API endpoints
///     that can be used to retrieve details about Test Case Logs
///     for a particular Test Execution.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class TestCaseLogsController : TestCaseLogsControllerBase
{
    private readonly IRbacFacade _rbacFacade;
    private readonly IFeatureFlagService _featureFlagService;
    private readonly ITestCaseLogFacade _testCaseLogFacade;
    private readonly ITestCaseLogArtifactsService _testCaseLogArtifactsService;

    public TestCaseLogsController(ILogger<TestCaseLogsController> logger, ITestExecutionFacade testExecutionFacade,
        ITestCaseLogService testCaseLogService, IOperationContextAccessor operationContextAccessor,
        IRbacFacade rbacFacade, IFeatureFlagService featureFlagService, IMapper mapper, ITestCaseLogFacade testCaseLogFacade, ITestCaseLogArtifactsService testCaseLogArtifactsService)
        : base(logger, testExecutionFacade, testCaseLogService, operationContextAccessor, mapper)
    {
        _rbacFacade = rbacFacade;
        _featureFlagService = featureFlagService;
        _testCaseLogFacade = testCaseLogFacade;
        _testCaseLogArtifactsService = testCaseLogArtifactsService;
    }
    /// <summary>
    ///     Uses specified filters to export the specified columns of all test case logs of a test execution
    /// </summary>
    /// <param name="testExecutionId"> The Id of the Test Execution. </param>
    /// <param name="frontEndUrl"> The url of the front end </param>
    /// <param name="projectKey"> The project key </param>
    /// <returns> The Exportable File DTO with the file metadata. </returns>
    /// <response code="200">
    ///     Success
    ///     <see cref="CustomFileDto" />
    /// </response>
    /// <response code="404"> The Test Managment Execution was not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpPost("testexecution/{testExecutionId}/paged/export")]
    [HasPermissionOnProject("TestExecution.Read")]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult> Export([FromRoute] Guid testExecutionId, [FromQuery(Name = "frontEndUrl")] string frontEndUrl, [FromQuery(Name = "projectKey")] string projectKey,
        [FromQuery] TestCaseLogsRequestModel testCaseLogsRequestModel)
    {
        // The whole file is built in memory from the service result before anything is written to
        // the response. A large execution therefore produces a large response body in one piece.
        // The front end url and project key are passed through to the service unchanged, and
        // either may be null when left out of the query.
        var exportableFile =
            await _testCaseLogService.GetExportableFileByExecutionIdAsync(testExecutionId, testCaseLogsRequestModel, frontEndUrl, projectKey);
        // The content type and file name come from the service, so the download's format and name
        // are decided there, not in this controller.
        return File(exportableFile.FileContents, exportableFile.ContentType, exportableFile.FileName);
    }

    /// <summary>
    /// Re-executes specific test case logs from a parent execution.
    /// </summary>
    /// <param name="projectId">The ID of the project.</param>
    /// <param name="requestModel">The request containing parent execution ID and test case IDs to re-execute.</param>
    /// <returns>Success if the re-execution is initiated.</returns>
    /// <response code="201">Re-execution initiated successfully. Returns the re-executed test case logs.</response>
    /// <response code="404">Parent execution or requested test cases not found.</response>
    /// <response code="500">An unexpected Server Error occurred</response>
    [HttpPost("re-execute")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("application/json")]
    [Consumes("application/json")]
    [UiAuthorize("IsLicensedUser")]
    [SwaggerOperation("", "Permission(s): ManualExecute or AutomatedExecute")]
    public async Task<ActionResult<IEnumerable<TestCaseLogDto>>> ReExecute([FromRoute] Guid projectId, [FromBody] ReExecuteTestCaseLogRequest requestModel)
    {
        // The feature flag is read per request, so toggling ReExecution takes effect without a
        // restart. The project id is attached to the error so the failing project can be traced.
        if (!_featureFlagService.IsEnabled(Feature.ReExecution))
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Feature_Not_Enabled_Re_Execution,
                ErrorCodes.Feature_Not_Enabled_Re_Execution, new KeyValuePair<string, object>(nameof(projectId), projectId));
        }

        // Any ExecutionType other than Automated, including Manual and any value added later,
        // falls through to the ManualExecute permission check below.
        var isAutomatedExecution = requestModel.ExecutionType == ExecutionType.Automated;
        var requiredPermission = isAutomatedExecution ? "AutomatedExecute" : "ManualExecute";
        
        // The permission check is made here rather than by an attribute because the required
        // permission depends on the request body. It runs only after the feature flag check, so a
        // disabled feature reports as not enabled rather than as a permission failure.
        await _rbacFacade.ValidatePermissions(projectId, requiredPermission);
        
        // The mapped command carries the caller's operation context. Attaching it before the
        // command reaches the facade lets the facade see who started the re-execution.
        var command = _mapper.Map<StartTestCaseReExecution>(requestModel).UseCommandContext(_operationContextAccessor);
        
        // The project id is set from the route after mapping, so whatever the request body holds,
        // the route value is the one used.
        command.ProjectId = projectId;
        var testCaseLogs = await _testExecutionFacade.TestCaseReExecuteAsync(command);
        
        // The response documentation lists 201, but this returns 200 with the re-executed test
        // case logs in the body.
        return Ok(testCaseLogs);
    }
    
    /// <summary>
    ///     Gets a paginated list of test case logs for all test executions within a project.
    ///     Requires specific Test Execution Read access permissions in Test Manager to this project.
    /// </summary>
    /// <param name="projectId">The ID of the project to retrieve test case logs from.</param>
    /// <param name="testCaseLogsQuery">The query parameters for paging and filtering test case logs.</param>
    /// <returns>A paginated list of test case logs.</returns>
    /// <response code="200">Success. Returns a paginated list of test case logs.</response>
    /// <response code="500">An unexpected Server Error occurred.</response>
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Produces("application/json")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<PagingModelDto<TestCaseLogDto>>> GetAllTestCaseLogs(
        [FromRoute] Guid projectId,
        [FromQuery] PagingSortingRequestModel testCaseLogsQuery)
    {
        var testCaseLogs =
            await _testCaseLogService.GetAllByProjectIdAsync(projectId, testCaseLogsQuery);

        // The service result is wrapped into the paging response shape before it is returned, so
        // clients always get paging metadata even when the page is empty.
        return Ok(testCaseLogs.AsPagingResponse());
    }

    /// <summary>
    ///     Gets a test case log by its ID.
    /// </summary>
    /// <param name="id">The unique identifier of the test case log.</param>
    /// <param name="projectId">The ID of the project containing the test case log.</param>
    /// <param name="includeAssertions">Indicates whether to include assertions in the response. Default is false.</param>
    /// <returns>The requested test case log with assertions if requested.</returns>
    /// <response code="200">Success. Returns the test case log.</response>
    /// <response code="404">Not Found. The test case log with the specified ID was not found.</response>
    /// <response code="500">An unexpected Server Error occurred.</response>
    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("application/json")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<TestCaseLogWithAssertionsDto>> GetTestCaseLogById([FromRoute] Guid id, [FromRoute] Guid projectId,
        [FromQuery] bool includeAssertions = false)
    {
        // Assertions are loaded only when includeAssertions is true. Otherwise the same DTO type
        // is returned without them, so the default call stays cheaper.
        var testCaseLog = await _testCaseLogFacade.GetTestCaseLogByIdWithAssertionsAsync(id, includeAssertions);
        return Ok(testCaseLog);
    }

    /// <summary>
    ///     Gets the assertions for a test case log by its ID.
    /// </summary>
    /// <param name="id">The unique identifier of the test case log.</param>
    /// <returns>The list of assertions for the specified test case log.</returns>
    /// <response code="200">Success. Returns list of assertions.</response>
    /// <response code="404">Not Found. The test case log with the specified ID was not found.</response>
    /// <response code="500">An unexpected Server Error occurred.</response>
    [HttpGet("{id}/assertions")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("application/json")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<IEnumerable<TestCaseLogAssertionDto>>> GetAssertionsByTestCaseLogId([FromRoute] Guid id)
    {
        var assertions = await _testCaseLogArtifactsService.GetAssertionsByTestCaseLogIdAsync(id);
        return Ok(assertions);
    }

    /// <summary>
    ///     Gets the assertions for a test case log by its ID in markdown format.
    /// </summary>
    /// <param name="id">The unique identifier of the test case log.</param>
    /// <returns>Assertions of a TestCaseLog in markdown format.</returns>
    /// <response code="200">Success. Returns assertions of a TestCaseLog in markdown format.</response>
    /// <response code="404">Not Found. The test case log with the specified ID was not found.</response>
    /// <response code="500">An unexpected Server Error occurred.</response>
    [HttpGet("{id}/assertions/markdown")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("text/plain")]
    [HasPermissionOnProject("TestExecution.Read")]
    [EndpointSeverity(Severity.Labs)]
    [SwaggerOperation("Use this endpoint to get assertions of a TestCaseLog in markdown format", "Assertions of a TestCaseLog are returned in markdown format. These are the columns preset in the response - | # | Result | Assertion name | Message |")]
    public async Task<ActionResult<string>> GetAssertionsByTestCaseLogIdInMarkdownFormat([FromRoute] Guid id)
    {
        // The markdown table is built by the service. This endpoint only returns it as text/plain,
        // with the columns listed in the operation description.
        var assertions = await _testCaseLogArtifactsService.GetAssertionsByTestCaseLogIdInMarkdownFormatAsync(id);
        return Ok(assertions);
    }

    /// <summary>
    ///     Gets the robot logs file for a particular test case log.
    /// </summary>
    /// <param name="id"> The ID of the TestCaseLog. </param>
    /// <returns> The Robot Logs File. </returns>
    /// <response code="200">
    ///     Success
    ///     <see cref="CustomFileDto" />
    /// </response>
    /// <response code="404"> The Test Case Log was not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpGet("{id}/logs")]
    [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("application/octet-stream")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult> GetLogsFileByTestCaseLogId([FromRoute] Guid id)
    {
        var robotLogsFile = await _testCaseLogFacade.GetRobotLogFileByTestCaseLogIdAsync(id);
        // The robot log is returned as a file download, with its content type and name taken from
        // the stored file.
        return File(robotLogsFile.FileContents, robotLogsFile.ContentType, robotLogsFile.FileName);
    }

    /// <summary>
    ///     Gets the robot logs info for a particular test case log.
    /// </summary>
    /// <param name="id"> The ID of the TestCaseLog. </param>
    /// <returns> The Robot Logs Expiration Info. </returns>
    /// <response code="200">
    ///     Success
    ///     <see cref="AttachmentWithExpirationInfoDto"/>
    /// </response>
    /// <response code="404"> The Test Case Log was not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpGet("{id}/robotlogs/info")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<AttachmentWithExpirationInfoDto>> GetRobotLogsInfoByTestCaseLogIdAsync([FromRoute] Guid id)
    {
        var robotLogsInfo = await _testCaseLogFacade.GetRobotLogsInfoByTestCaseLogIdAsync(id);
        return Ok(robotLogsInfo);
    }

    /// <summary>
    ///     This endpoint updates the execution order of the given test case logs according to list of given test case ids.
    /// </summary>
    /// <param name="projectId"> The Project Id.</param>
    /// <param name="testExecutionId"> The Test Execution Id.</param>
    /// <param name="testCaseIds"> The list of Test Case Ids.</param>
    /// <returns>NoContent result object if successful.</returns>
    /// <response code="204">
    ///     Success
    /// </response>
    /// <response code="403"> Returned if the operation is not available to the calling application. This usually happens when the project has no resource available and the user has to create a new Robot resource. </response>
    /// <response code="404"> Test case set associated with test execution or test case logs related to test case ids not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpPatch("testexecution/{testExecutionId}/updatexecutionorder")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("TestExecution.Create_Edit")]
    [OAuthAuthorize("Forbidden")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [FeatureEnabled("EnforceExecutionOrder")]
    public async Task<ActionResult> UpdateExecutionOrder([FromRoute]Guid projectId, [FromRoute] Guid testExecutionId, [FromBody] List<Guid> testCaseIds)
    {
        // The order of the ids in the list is the new execution order. The project id is not
        // passed on, so the project is checked only by the permission attribute.
        await _testCaseLogFacade.UpdateExecutionOrderAsync(testExecutionId, testCaseIds);
        return NoContent();
    }

    /// <summary>
    ///     Gets the test case logs sorted by execution order for a particular test execution.
    /// </summary>
    /// <param name="projectId"> The project identifier.</param>
    /// <param name="testExecutionId"> The test execution identifier.</param>
    /// <returns>List of test case logs sorted by execution order.</returns>
    /// <response code="200">
    ///     Success
    /// </response>
    /// <response code="403"> Returned if the operation is not available to the calling application. This usually happens when the project has no resource available and the user has to create a new Robot resource. </response>
    /// <response code="404"> Test case set associated with test execution is not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpGet("testexecution/{testExecutionId}/testcaselogsforordering")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("TestExecution.Create_Edit")]
    [OAuthAuthorize("Forbidden")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [FeatureEnabled("EnforceExecutionOrder")]
    public async Task<ActionResult<IEnumerable<TestCaseLogForOrderingDto>>> GetTestCaseLogsForOrdering([FromRoute] Guid projectId, [FromRoute] Guid testExecutionId)
    {
        // Only the test execution id is used for the lookup. The project id from the route serves
        // the permission check.
        var testCaseLogs = await _testCaseLogFacade.GetTestCaseLogsForOrderingAsync(testExecutionId);
        return Ok(testCaseLogs);
    }

    /// <summary>
    ///     This endpoint creates a result override for the given test case log.
    /// </summary>
    /// <param name="id">The Test Case Log Id</param>
    /// <returns>CreatedAtAction result object if successful.</returns>
    /// <response code="201">
    ///     Success
    /// </response>
    /// <response code="404">Test Case Log not found.</response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [FeatureEnabled("OverrideResult")]
    [HttpPost("{id}/override-result")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestCaseLog.OverrideResult")]
    public async Task<ActionResult<TestCaseLogResultOverrideDto>> CreateOverrideResultForTestCaseLog([FromRoute] Guid id, [FromBody] CreateTestResultOverrideRequest createTestResultOverrideRequest)
    {
        var createTestResultOverride = _mapper.Map<CreateTestResultOverride>(createTestResultOverrideRequest).UseCommandContext(_operationContextAccessor);
        // The route id is set after mapping, so the test case log targeted is always the one in
        // the URL and never one taken from the body.
        createTestResultOverride.TestCaseLogId = id;
        var testCaseLogResultOverride = await _testCaseLogService.CreateOverrideResultForTestCaseLogAsync(createTestResultOverride);
        // The Location header is built from the ids on the created override, not from the route
        // values. It points at GetOverrideResultByTestCaseLogId, which reads the override by its
        // test case log id.
        return CreatedAtAction(nameof(GetOverrideResultByTestCaseLogId), new
        { id = testCaseLogResultOverride.TestCaseLogId, projectId = testCaseLogResultOverride.ProjectId }, testCaseLogResultOverride);
    }

    /// <summary>
    ///     This endpoint updates a result override for the given test case log.
    /// </summary>
    /// <param name="id">The Test Case Log Id</param>
    /// <param name="testCaseLogResultOverrideId">The Test Case Log Result Override Id</param>
    /// <returns>NoContent results object if successful.</returns>
    /// <response code="204">
    ///     Success
    /// </response>
    /// <response code="404">Test Case Log Result Override not found.</response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [FeatureEnabled("OverrideResult")]
    [HttpPut("{id}/override-result/{testCaseLogResultOverrideId}")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestCaseLog.OverrideResult")]
    public async Task<ActionResult> UpdateOverrideResultForTestCaseLog([FromRoute] Guid id, [FromRoute] Guid testCaseLogResultOverrideId, [FromBody] UpdateTestResultOverrideRequest updateTestResultOverrideRequest)
    {
        var updateTestResultOverride = _mapper.Map<UpdateTestResultOverride>(updateTestResultOverrideRequest).UseCommandContext(_operationContextAccessor);
        // Both ids are set from the route after mapping, so the URL alone decides which override
        // of which test case log is changed.
        updateTestResultOverride.TestCaseLogId = id;
        updateTestResultOverride.Id = testCaseLogResultOverrideId;
        await _testCaseLogService.UpdateOverrideResultForTestCaseLogAsync(updateTestResultOverride);
        return NoContent();
    }

    /// <summary>
    ///     Gets the result override for a particular test case log.
    /// </summary>
    /// <param name="testCaseLogId">The Test Case Log Id</param>
    /// <returns>The Test Case Log result override.</returns>
    /// <response code="200">
    ///     Success
    ///     <see cref="TestCaseLogResultOverrideDto" />
    /// </response>
    /// <response code="404"> The Test Case Log or Test Case Log result override was not found. </response>
    /// <response code="500"> An unexpected Server Error occurred </response>
    [HttpGet("{id}/override-result")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces("application/json")]
    [HasPermissionOnProject("TestCaseLog.OverrideResult")]
    [FeatureEnabled("OverrideResult")]
    public async Task<ActionResult<TestCaseLogResultOverrideDto>> GetOverrideResultByTestCaseLogId([FromRoute(Name = "id")] Guid testCaseLogId)
    {
        // The route segment is named id but is bound to testCaseLogId, so the route template and
        // CreatedAtAction keep using "id".
        var testCaseLogResultOverride = await _testCaseLogService.GetOverrideResultByTestCaseLogIdAsync(testCaseLogId);
        return Ok(testCaseLogResultOverride);
    }

    /// <summary>
    ///     This endpoint deletes the test case log result override for the given test case log.
    /// </summary>
    /// <param name="id">The Test Case Log Id</param>
    /// <param name="testCaseLogResultOverrideId">The Test Case Log Result Override Id</param>
    /// <returns>NoContent result object if successful.</returns>
    /// <response code="204">
    ///     Success
    /// </response>
    /// <response code="404">Test Case Log not found.</response>
    /// <response code="500">An unexpected Server Error occurred </response>
    [HttpDelete("{id}/override-result/{testCaseLogResultOverrideId}")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestCaseLog.OverrideResult")]
    [FeatureEnabled("OverrideResult")]
    public async Task<ActionResult> ClearTestCaseLogOverrideResult([FromRoute] Guid id, [FromRoute] Guid testCaseLogResultOverrideId)
    {
        // Deleting the override also updates the test case log itself, so clearing an override
        // goes through this single service call rather than a plain delete.
        await _testCaseLogService.DeleteOverrideResultAndUpdateTestCaseLogAsync(id, testCaseLogResultOverrideId);
        return NoContent();
    }
}
