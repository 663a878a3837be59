/*
 * Serves HTTP endpoints for reading and changing test case logs, and hands all the work to a test
 * case log service or a test execution facade. Read actions pass route and query values to the
 * service unchanged, apart from trimming, and wrap paged results with AsPagingResponse. Write
 * actions first map the request body to a command with AutoMapper, then attach the current
 * operation context, then send the command on. Start and finish also set the execution id from the
 * route after mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using ITestCaseLogService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action, so each call needs the IsUser policy and
    /// the TM.TestExecutions OAuth scope. Actions that change data also require IsLicensedUser, and
    /// each action names its own project permission.
    /// </summary>
    [UiAuthorize("IsUser")]
    [OAuthAuthorize("TM.TestExecutions")]
    [ApiController]
    [ProducesResponseType(401)]
    [ProducesResponseType(500)]
    [EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Error)]
    public abstract class TestCaseLogsControllerBase : AuthorizableControllerBase<TestCaseLogsControllerBase>
    {
        /// <summary>
        /// Supplies the caller's context that UseCommandContext copies onto every command built by
        /// the write actions.
        /// </summary>
        protected readonly IOperationContextAccessor _operationContextAccessor;
        protected readonly ITestCaseLogService _testCaseLogService;
        /// <summary>
        /// Used only by the start and finish actions; every other action goes through
        /// _testCaseLogService.
        /// </summary>
        protected readonly ITestExecutionFacade _testExecutionFacade;
        protected readonly IMapper _mapper;

        protected TestCaseLogsControllerBase(
            ILogger<TestCaseLogsControllerBase> logger,
            ITestExecutionFacade testExecutionFacade,
            ITestCaseLogService testCaseLogService,
            IOperationContextAccessor operationContextAccessor,
            IMapper mapper) : base(logger)
        {
            // The three services are checked at construction, so a missing registration fails when
            // the controller is created and not at the first request.
            _testExecutionFacade = testExecutionFacade ?? throw new ArgumentNullException(nameof(testExecutionFacade));
            _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
            _mapper = mapper;
        }

        [HttpGet("testexecution/{testExecutionId}/paged")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<PagingModelDto<TestCaseLogWithTestCaseDto>>> GetTestCaseLogsByTestExecutionId([FromRoute] Guid testExecutionId, [FromQuery] TestCaseLogsRequestModel testCaseLogsRequestModel)
        {
            // The service applies the paging and filter options in the request model;
            // AsPagingResponse only reshapes its result into PagingModelDto.
            var testCaseLogs = await _testCaseLogService.GetByExecutionIdAsync(testExecutionId, testCaseLogsRequestModel);
            return Ok(testCaseLogs.AsPagingResponse());
        }

        /// <summary>
        /// The route parameter is named id but bound to testExecutionId. Create's CreatedAtAction
        /// builds its link from these exact names (id, testcaseid, variationid), so renaming any of
        /// them breaks the Location header.
        /// </summary>
        [HttpGet("testexecution/{id}")]
        [SapSolManUsage]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<TestCaseLogDto>> GetByIds([FromRoute(Name="id")] Guid testExecutionId, [FromQuery(Name="testcaseid"), Required] Guid testCaseId, [FromQuery(Name="variationid")] string variationId)
        {
            // The null-conditional trim turns " v1 " into "v1" and leaves an absent variationid as
            // null, so surrounding whitespace from the caller does not stop a lookup from
            // matching.
            var testCaseLog = await _testCaseLogService.GetTestCaseLogByAllIds(testCaseId, testExecutionId, variationId?.Trim(), true);
            return Ok(testCaseLog);
        }

        /// <summary>
        /// Kept out of the API description by IgnoreApi, but still routed and still checked for
        /// TestExecution.Read. It returns the service's boolean result as-is.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet("ORSyncStatus/testexecution/{id}")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<bool>> GetORSyncStatusByIds([FromRoute(Name = "id")] Guid testExecutionId, [FromQuery(Name = "testcaseid"), Required] Guid testCaseId, [FromQuery(Name = "variationid")] string variationId)
        {
            // Uses the same id trio and the same variation trimming as GetByIds.
            var id = await _testCaseLogService.GetORSyncStatusForTestCaseLogAsync(testCaseId, testExecutionId, variationId?.Trim());
            return Ok(id);
        }

        [HttpGet("testcase/{testCaseId}/paged")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<PagingModelDto<TestCaseLogWithTestExecutionDto>>> GetTestCaseLogsByTestCaseIdAsync([FromRoute] Guid testCaseId, [FromQuery] TestCaseLogsRequestModel requestModel)
        {
            // Mirrors the by-execution paged endpoint, keyed by test case instead; each item
            // carries execution data in place of test case data.
            var resp = await _testCaseLogService.GetByTestCaseIdAsync(testCaseId, requestModel);
            return Ok(resp.AsPagingResponse());
        }

        [HttpPost("testcase/batch/latest")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [UiAuthorize("IsLicensedUser")]
        [SwaggerOperation("Use this endpoint to find latest test case logs for test cases.", "The number of test cases has an upper limit of {MaxObjectCountPerRequest} per request.")]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<IEnumerable<TestCaseLogDto>>> GetLatestTestCaseLogsByTestCaseIds([FromBody] List<Guid> testCaseIds)
        {
            // The body list is passed straight to the service. Any limit on its size, or handling
            // of duplicates, is left to the service.
            var testCaseLogs = await _testCaseLogService.GetLatestByTestCaseIdsAsync(testCaseIds, false);
            return Ok(testCaseLogs);
        }

        /// <summary>
        /// Use this endpoint to create a TestCaseLog, based on the Body you send.
        /// </summary>
        /// <returns>The TestCaseLog that has been created.</returns>
        /// <response code="201">Returns newly created TestCaseLog </response>
        [HttpPost]
        [ProducesResponseType(201)]
        [UiAuthorize("IsLicensedUser")]
        [Produces("application/json")]
        [Consumes("application/json")]
        [HasPermissionOnProject("TestExecution.Create_Edit")]
        public async Task<ActionResult> Create(
               [FromRoute] Guid projectId,
               [FromBody] CreateTestCaseLogRequest create)
        {
            // Mapping has to come before UseCommandContext, because the context is attached to the
            // mapped command object.
            var command = _mapper.Map<CreateTestCaseLog>(create)
                .UseCommandContext<CreateTestCaseLog>(_operationContextAccessor);

            var result = await _testCaseLogService.CreateAsync(command);
            // The anonymous object supplies route values for GetByIds. For example, a result with
            // TestExecutionId E, TestCaseId C and VariationId V gives a link ending in
            // testexecution/E?testcaseid=C&variationid=V. project_id fills the project segment of
            // the route.
            return CreatedAtAction(nameof(GetByIds), new { id = result.TestExecutionId, testcaseid = result.TestCaseId, variationid = result.VariationId, project_id = projectId}, result);
        }

        [HttpPost("testexecution/{id}/start")]
        [ProducesResponseType(200)]
        [Consumes("application/json")]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("ManualExecute")]
        public async Task<ActionResult<TestCaseLogDto>> StartTestCaseExecution(
            [FromRoute(Name = "id")] Guid testExecutionId,
            [FromBody] StartTestCaseExecutionRequest startTestCaseExecution)
        {
            // The command is built from the body first, and the route values are set on it
            // afterwards.
            var command = _mapper.Map<StartTestCaseExecution>(startTestCaseExecution)
                .UseCommandContext<StartTestCaseExecution>(_operationContextAccessor);
            // Setting the execution id after mapping means the route value wins over any id
            // carried in the body.
            command.TestExecutionId = testExecutionId;
            // Every start request made through this API is marked with AllowExternalEntity = true;
            // the facade decides what that flag permits.
            command.AllowExternalEntity = true;
            var result = await _testExecutionFacade.StartTestCaseExecutionAsync(command);
            return Ok(result);
        }

        [HttpPost("testexecution/{id}/finish")]
        [ProducesResponseType(200)]
        [Consumes("application/json")]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("ManualExecute")]
        public async Task<ActionResult<TestCaseLogDto>> FinishTestCaseExecution(
            [FromRoute(Name = "id")] Guid testExecutionId,
            [FromBody] FinishTestCaseExecutionRequest finishTestCaseExecution)
        {
            // Follows the same order as StartTestCaseExecution: map, attach context, then override
            // the execution id with the route value.
            var command = _mapper.Map<FinishTestCaseExecution>(finishTestCaseExecution)
                .UseCommandContext<FinishTestCaseExecution>(_operationContextAccessor);
            command.TestExecutionId = testExecutionId;
            // Set to true for every finish call, the same as for start.
            command.AllowExternalEntity = true;
            var result = await _testExecutionFacade.FinishTestCaseExecutionAsync(command);
            return Ok(result);
        }

        [HttpPost("defect/unlink")]
        [ProducesResponseType(204)]
        [Consumes("application/json")]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("Defect.Link")]
        public async Task<ActionResult> UnlinkFromDefect([FromBody] UnlinkTestCaseLogFromDefectRequest unlinkTestCaseLogFromDefect)
        {
            // All identifiers come from the body here, because this route has no id segment.
            var command = _mapper.Map<UnlinkTestCaseLogFromDefect>(unlinkTestCaseLogFromDefect)
                .UseCommandContext<UnlinkTestCaseLogFromDefect>(_operationContextAccessor);

            await _testCaseLogService.UnlinkFromDefectAsync(command);
            // Returns 204 with no body, so callers get no echo of the unlinked log.
            return NoContent();
        }
    }
}
