/*
 * Exposes HTTP endpoints for Orchestrator-backed test executions, screenshots and attachments,
 * activity coverage, starting automations, and listing and linking test sets. The abstract base
 * holds every action, and each action only reads its route, query and body values. It hands them
 * to the Orchestrator facade and wraps the reply in an action result. The concrete subclass adds
 * the API version and the project-scoped route, so the paths below are relative to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.Orchestrator.Controllers;

/// <summary>
/// These attributes apply to every action below, and each action adds its own project permission
/// check. Most actions also require a licensed user.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.TestExecutions")]
[ApiController]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Failure)]
public abstract class OrchestratorControllerBase : AuthorizableControllerBase<OrchestratorControllerBase>
{
    /// <summary>
    /// Protected, so derived controllers can call the facade directly.
    /// </summary>
    protected readonly IOrchestratorFacade _orchestratorFacade;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IFeatureFlagService _featureFlagService;

    protected OrchestratorControllerBase(
        ILogger<OrchestratorControllerBase> logger,
        IOrchestratorFacade orchestratorFacade,
        IFeatureFlagService featureFlagService,
        IOperationContextAccessor operationContextAccessor)
        : base(logger)
    {
        // Construction fails at once on a missing dependency instead of later inside an action.
        _orchestratorFacade = orchestratorFacade ?? throw new ArgumentNullException(nameof(orchestratorFacade));
        _featureFlagService = featureFlagService ?? throw new ArgumentNullException(nameof(featureFlagService));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    [HttpGet("testexecution/{id}/robotlogs")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [SapSolManUsage]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<IEnumerable<RobotLogApiDto>>> GetRobotLogs(
        [FromRoute(Name = "id")]
        Guid testExecutionId,
        [FromQuery(Name = "testcaseid")]
        Guid testCaseId,
        [FromQuery(Name = "variationid")]
        string variationId)
    {
        // The variation id is trimmed before lookup, so " v1 " becomes "v1"; a missing query value
        // stays null through the null-conditional operator.
        var robotLogs = await
            _orchestratorFacade.GetRobotLogsByTestCaseLogAsync<RobotLogApiDto>(testCaseId, testExecutionId, variationId?.Trim());
        return Ok(robotLogs);
    }

    [HttpPost("testexecution/{id}/testcaseexecution")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<OrchestratorTestCaseExecutionApiDto>> GetOrchestratorTestCaseExecution(
        [FromRoute(Name = "id")]Guid testExecutionId,
        [FromQuery(Name = "testcaseid")] Guid testCaseId,
        [FromQuery(Name = "variationid")] string variationId,
        [FromBody]OrchestratorTestCaseExecutionRequestModel requestModel)
    {
        // Unlike the robot-log and result endpoints, the variation id is forwarded as received,
        // without trimming. The body model is passed along with the route and query ids.
        var orchTestCaseExecution = await
            _orchestratorFacade.GetOrchestratorTestCaseExecutionAsync<OrchestratorTestCaseExecutionApiDto>(
                testCaseId, testExecutionId, variationId, requestModel);

        return Ok(orchTestCaseExecution);
    }

    [HttpGet("testexecution/{id}/downloadscreenshot")]
    [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]

    [HasPermissionOnProject("TestExecution.Read")]
    public async Task
        <ActionResult> GetScreenshot([FromRoute(Name = "id")] Guid testExecutionId, [FromQuery(Name = "assertionid")] long testCaseAssertionId)
    {
        // The facade returns a stream together with its content type, and that content type
        // becomes the response's Content-Type header.
        var (screenshot, contentType) = await _orchestratorFacade.GetScreenshotAsStreamByAssertionIdAsync(testExecutionId, testCaseAssertionId);

        // FileStreamResult disposes the stream after writing the response, so the action does not
        // dispose it itself.
        return File(screenshot, contentType);
    }


    [HttpGet("testexecution/{id}/downloadattachment")]
    [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]

    [HasPermissionOnProject("TestExecution.Read")]
    public async Task
        <ActionResult> DownloadTestCaseExecutionAttachment([FromRoute(Name = "id")] Guid testExecutionId, [FromQuery(Name = "testCaseExecutionAttachmentId")] long testCaseExecutionAttachmentId)
    {
        // The attachment is chosen by its own id from the query string, while the test execution
        // id comes from the route.
        var (attachment, contentType) = await _orchestratorFacade.GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(testExecutionId, testCaseExecutionAttachmentId);

        return File(attachment, contentType);
    }

    [HttpGet("testexecution/{id}/coverage")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<IEnumerable<WorkflowCoverageDto>>> GetTestExecutionCoverage(
        [FromRoute(Name = "id")] Guid testExecutionId)
    {
        // The feature flag is checked before any facade call. When it is off, the caller gets a
        // not-found error that carries the coverage error code and the requested test execution
        // id.
        if (!_featureFlagService.IsEnabled(Feature.ActivityCoverage))
        {
            throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Activity_Coverage, new KeyValuePair<string, object>("testExecutionId", testExecutionId));
        }
        var testExecutionCoverageResult = await _orchestratorFacade.GetTestExecutionCoverageAsync(testExecutionId);
        return Ok(testExecutionCoverageResult);
    }

    [HttpPost("automation/{id}/start")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status202Accepted)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [SapSolManUsage]
    [HasPermissionOnProject("AutomatedExecute")]
    public async Task<ActionResult<Guid>> StartTestCaseExecution([FromRoute(Name = "id")] Guid automationId, [FromBody] ExecuteTestCaseRequest executeTestCaseRequest)
    {
        // If the body is absent, the null-conditional leaves the input argument variations null.
        // The operation context is attached to the command before it is sent.
        var command = new ExecuteTestCase
            { AutomationId = automationId, InputArgumentsVariations = executeTestCaseRequest?.InputArgumentsVariations}
            .UseCommandContext(_operationContextAccessor);
        // The facade returns the id of the new test execution, which is sent back as the response
        // body.
        var testExecutionId = await _orchestratorFacade.ExecuteTestCaseAsync(command);
        return Ok(testExecutionId);
    }

    [HttpGet("testexecution/{id}/result")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [SapSolManUsage]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<TestExecutionResultDto>> GetTestCaseExecutionResult([FromRoute(Name = "id")] Guid testExecutionId,
        [FromQuery(Name = "automationid")] Guid automationId, [FromQuery(Name = "variationid")] string variationId = null)
    {
        // The variation id is optional and defaults to null, and it is trimmed like in the
        // robot-log lookup.
        var result = await _orchestratorFacade.GetTestCaseExecutionResultAsync(testExecutionId, automationId, variationId?.Trim());
        return Ok(result);
    }

    [HttpGet("testsets/enabled")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject("TestSet.Read")]
    public async Task<ActionResult<bool>> GetTestSetsEnabled()
    {
        var result = await _orchestratorFacade.AreTestSetsEnabledAsync();
        return Ok(result);
    }

    [HttpGet("testsets")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject("TestSet.Read")]
    public async Task<ActionResult<PagingModelDto<TestSetApiDto>>> GetTestSets([FromQuery] PagingSortingSearchRequestModel pagingQuery)
    {
        // Paging, sorting and search values are bound from the query string into one model.
        var testSets = await _orchestratorFacade.GetTestSetsAsync<TestSetApiDto>(pagingQuery);
        return Ok(testSets);
    }

    [HttpPost("testsets/{id}/link")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize("IsLicensedUser")]
    [HasPermissionOnProject("TestSet.Create_Edit")]
    public async Task<ActionResult> LinkTestSet([FromRoute(Name = "id")] long testSetId, [FromBody] LinkTestSetRequest linkTestSet)
    {
        // The project id and folder id come from the request body, and the test set id from the
        // route.
        var linkedTestSet = await _orchestratorFacade.LinkTestSetAsync(linkTestSet.ProjectId, testSetId, linkTestSet.FolderId);

        // Returns 201 with the linked test set as the body, pointing the location at this same
        // action.
        return CreatedAtAction(nameof(LinkTestSet), linkedTestSet);
    }

    [HttpGet("link/{linkId}/externalurl")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestSet.Read")]
    public async Task<ActionResult<Uri>> GetExternalTestSetUrl(Guid linkId)
    {
        // The link id has no binding attribute; it is bound from the route because its name
        // matches the template segment.
        var uri = await _orchestratorFacade.GetExternalTestSetUrlAsync(linkId);
        return Ok(uri);
    }
}

/// <summary>
/// Routes resolve to paths such as api/v2.0/{projectId}/Orchestrator/testsets, since the controller
/// token becomes Orchestrator.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class OrchestratorController : OrchestratorControllerBase
{
    /// <summary>
    /// A logger typed for this class fits the base constructor because ILogger&lt;T&gt; is
    /// covariant, so log entries keep this class as their category.
    /// </summary>
    public OrchestratorController(
        ILogger<OrchestratorController> logger,
        IOrchestratorFacade orchestratorFacade,
        IFeatureFlagService featureFlagService,
        IOperationContextAccessor operationContextAccessor)
        : base(logger, orchestratorFacade, featureFlagService, operationContextAccessor)
    {
    }
}
