/*
 * Exposes project-scoped HTTP endpoints to list, filter and export test executions, to re-execute
 * them, to run pending ones and to change their enforced execution order. Read endpoints call the
 * test execution service inherited from the base class, either through the shared
 * QueryTestExecutions helper or directly with a filter model whose ProjectId is replaced by the
 * route value. Write endpoints map the request body to a command with AutoMapper, attach the
 * operation context, fill in the ids from the route and pass the command to the test execution
 * facade. Feature flags gate re-execution, pending execution and the execution-order update.
 * Re-execution picks its required permission at run time from the request body instead of from an
 * attribute.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Validators;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    [ApiVersion("2.0")]
    [Route("api/v{version:apiVersion}/{projectId}/[controller]")]
    public class TestExecutionsController : TestExecutionsControllerBase
    {
        /// <summary>
        /// Only ReExecute uses this, to check a permission that depends on the requested execution
        /// type.
        /// </summary>
        private readonly IRbacFacade _rbacFacade;
        /// <summary>
        /// Read by ReExecute and Execute. UpdateEnforceExecutionOrder is gated by its
        /// FeatureEnabled attribute instead.
        /// </summary>
        private readonly IFeatureFlagService _featureFlagService;

        public TestExecutionsController(
            ILogger<TestExecutionsController> logger,
            ITestExecutionService testExecutionService,
            ITestExecutionFacade testExecutionFacade,
            IOperationContextAccessor operationContextAccessor,
            IRbacFacade rbacFacade,
            IFeatureFlagService featureFlagService,
            IMapper mapper):
            base(
                logger,
                testExecutionService,
                testExecutionFacade,
                operationContextAccessor,
                mapper)
        {
            _rbacFacade = rbacFacade;
            _featureFlagService = featureFlagService;
        }

        [HttpGet]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<PagingModelDto<TestExecutionDto>>> Get(
            [FromRoute(Name = "projectId")] Guid? projectId,
            [FromQuery(Name = "testsetId")] Guid? testSetId,
            [FromQuery] PagingSortingSearchRequestModel requestModel)
        {
            // The lambda chooses which service query the shared helper runs. GetWithStats passes
            // the same three arguments with GetWithStatsAsync, so both endpoints handle projectId,
            // testSetId and paging the same way.
            var result = await QueryTestExecutions(
                projectId,
                testSetId,
                requestModel,
                rm => _testExecutionService.GetAsync(rm));
            return Ok(result);
        }

        [HttpPost("filtered")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<PagingModelDto<TestExecutionWithStatsDto>>> GetFilteredTestExecutions(
            [FromRoute] Guid projectId,
            [FromBody] TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
        {
            // The route value overwrites any ProjectId in the body, so the filter always runs
            // against the project in the URL.
            testExecutionsFilterRequestModel.ProjectId = projectId;

            var result = await _testExecutionService.GetFilteredTestExecutionsAsync(
                testExecutionsFilterRequestModel);

            // The service result is converted to the paging response shape before it is returned
            // with 200.
            return Ok(result.AsPagingResponse());
        }

        [HttpGet("withstats")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult<PagingModelDto<TestExecutionWithStatsDto>>> GetWithStats(
            [FromRoute(Name = "projectId")] Guid? projectId,
            [FromQuery(Name = "testsetId")] Guid? testSetId,
            [FromQuery] PagingSortingSearchRequestModel requestModel)
        {
            var result = await QueryTestExecutions(
                projectId,
                testSetId,
                requestModel,
                rm => _testExecutionService.GetWithStatsAsync(rm));
            return Ok(result);
        }

        [HttpPost("withstats/export")]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("TestExecution.Read")]
        public async Task<ActionResult> Export(
            [FromRoute(Name = "projectId")] Guid projectId,
            [FromQuery(Name = "frontEndUrl")] string frontEndUrl,
            [FromQuery(Name = "projectKey")] string projectKey,
            [FromBody] TestExecutionsFilterRequestModel testExecutionsFilterRequestModel)
        {
            // The route project overrides the body, as in GetFilteredTestExecutions. frontEndUrl
            // and projectKey go to the service unchanged.
            testExecutionsFilterRequestModel.ProjectId = projectId;
            var exportableFile = await _testExecutionService.GetExportableFileWithStatsAsync(testExecutionsFilterRequestModel, frontEndUrl, projectKey);
            // The file name, content type and bytes all come from the service, so this action sets
            // none of them itself.
            return File(exportableFile.FileContents, exportableFile.ContentType, exportableFile.FileName);
        }

        [HttpPost("re-execute")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(201)]
        [ProducesResponseType(404)]
        [UiAuthorize("IsLicensedUser")]
        [SwaggerOperationAttribute("", "Permission(s): ManualExecute or AutomatedExecute", false)]
        public async Task<ActionResult<TestExecutionDto>> ReExecute([FromRoute] Guid projectId, [FromBody] ReExecuteTestExecutionRequest requestModel)
        {
            // When the flag is off the request fails with a bad-request style error that carries
            // projectId, before any permission check or mapping happens.
            if (!_featureFlagService.IsEnabled(Feature.ReExecution))
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.Bad_Request_Unsupported_Operation, ErrorCodes.Feature_Not_Enabled_Re_Execution, new KeyValuePair<string, object>("projectId", projectId));
            }

            // Only Automated counts as automated. Every other ExecutionType value falls through to
            // ManualExecute. For example, Automated requires "AutomatedExecute" and Manual
            // requires "ManualExecute".
            bool isAutomatedExecution = requestModel.ExecutionType == ExecutionType.Automated;
            string requiredPermission = isAutomatedExecution ? "AutomatedExecute" : "ManualExecute";

            // The check is done here rather than by HasPermissionOnProject because the required
            // permission depends on the body. It runs before the command is built or sent to the
            // facade.
            await _rbacFacade.ValidatePermissions(projectId, new[] { requiredPermission });

            var command = _mapper.Map<StartTestReExecution>(requestModel).UseCommandContext(_operationContextAccessor);
            // Set after mapping, so the route project wins over any value the mapper copied from
            // the request.
            command.ProjectId = projectId;

            var dto = await _testExecutionFacade.TestReExecuteAsync(command);

            // Returns 201 with a Location pointing back at this action, using the new execution's
            // Id and ProjectId as route values.
            return CreatedAtAction(nameof(ReExecute), new { dto.Id, dto.ProjectId }, dto);
        }

        [HttpPost("{id}/execute")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("AutomatedExecute")]
        public async Task<ActionResult> Execute([FromRoute] Guid id, [FromBody] ExecutePendingExecutionRequest requestModel)
        {
            // When the flag is off the endpoint answers as not found instead of as a bad request,
            // unlike ReExecute.
            if (!_featureFlagService.IsEnabled(Feature.PendingExecution))
            {
                throw new CustomNotFoundException(ErrorCodes.Feature_Not_Enabled_Create_Pending_Execution);
            }

            var command = _mapper.Map<ExecutePendingExecution>(requestModel).UseCommandContext(_operationContextAccessor);
            // The execution id comes only from the route and overwrites any mapped value.
            command.TestExecutionId = id;
            await _testExecutionFacade.ExecutePendingExecutionAsync(command);
            return NoContent();
        }

        [HttpPatch("{id}/updateenforceexecutionorder")]
        [Consumes("application/json")]
        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        [UiAuthorize("IsLicensedUser")]
        [HasPermissionOnProject("TestExecution.Create_Edit")]
        [OAuthAuthorize("Forbidden")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [FeatureEnabled("EnforceExecutionOrder")]
        public async Task<ActionResult> UpdateEnforceExecutionOrder(
            [FromRoute] Guid projectId, 
            [FromRoute] Guid id, 
            [FromBody] UpdateEnforceExecutionOrderRequest updateEnforceExecutionOrderRequest)
        {
            var command = _mapper.Map<UpdateEnforceExecutionOrder>(updateEnforceExecutionOrderRequest).UseCommandContext(_operationContextAccessor);
            // As in Execute, the route id is placed on the command after mapping. The facade call
            // finishes before the 204 is returned.
            command.TestExecutionId = id;

            await _testExecutionFacade.UpdateEnforceExecutionOrderAsync(command);
            return NoContent();
        }
    }
}
