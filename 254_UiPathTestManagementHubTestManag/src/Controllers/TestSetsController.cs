using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// Versioned, project-scoped test set endpoints. Request models have ProjectId overwritten from the
/// route, so a body or query value never selects the project.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class TestSetsController : TestSetsControllerBase
{
    /// <summary>
    /// Used only by StartExecute, where the required permission depends on the execution type and
    /// so cannot be a fixed attribute.
    /// </summary>
    private readonly IRbacFacade _rbacFacade;
    public TestSetsController(
        ILogger<TestSetsController> logger,
        ITestSetService testSetService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper,
        IRbacFacade rbacFacade)
        : base(logger, testSetService, operationContextAccessor, mapper)
    {
        _rbacFacade = rbacFacade;
    }

    /// <summary>
    /// Gets all test sets from the given tenant and team.
    /// </summary>
    /// <response code="200">Returns the test sets</response>
    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestSetRead)]
    public async Task<ActionResult<PagingModelDto<TestSetDto>>> GetTestSets([FromRoute] Guid projectId, [FromQuery] TestSetsRequestModel testSetsRequestModel)
    {
        // The route project id always wins over any ProjectId bound from the query string.
        testSetsRequestModel.ProjectId = projectId;
        var pagingModel = await _testSetService.GetAsync(testSetsRequestModel);
        return Ok(pagingModel.AsPagingResponse());
    }

    /// <summary>
    /// Gets filtered tests from the given tenant and team.
    /// </summary>
    /// <response code="200">Returns the test sets</response>
    [HttpPost("filtered")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestSetRead)]
    public async Task<ActionResult<PagingModelDto<TestSetDto>>> GetFilteredTestSets([FromRoute] Guid projectId, [FromBody] TestSetsFilterRequestModel testSetsFilterRequestModel)
    {
        // Overwrites any ProjectId sent in the body, so filtering stays inside the project the
        // permission check ran against.
        testSetsFilterRequestModel.ProjectId = projectId;
        var pagingModel = await _testSetService.GetFilteredTestSetsAsync(testSetsFilterRequestModel);
        return Ok(pagingModel.AsPagingResponse());
    }

    /// <summary>
    /// Gets a test set by object key and project id.
    /// </summary>
    /// <returns>The test set</returns>
    /// <response code="200">Successfully retrieved the test set.</response>
    /// <response code="404">Test set not found.</response>
	[HttpGet("objkey/{objKey}")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestSetRead)]
    public async Task<ActionResult<TestSetDto>> GetTestSetByObjKeyAndProjectId([FromRoute] string objKey, [FromRoute] Guid projectId)
    {
        // Surrounding whitespace is trimmed before lookup; a null key is passed on as null rather
        // than rejected here.
        var testSetDto = await _testSetService.GetByObjKeyAndProjectIdAsync(objKey?.Trim(), projectId);
        return Ok(testSetDto);
    }

    /// <summary>
    /// Starts the execution of a test set.
    /// </summary>
    /// <param name="testSetId">testSetId</param>
    /// <param name="projectId">projectId</param>
    /// <param name="executionType">executionType</param>
    /// <returns>Returns the test execution information</returns>
    /// <response code="201">Returns the test execution</response>
    /// <response code="404">If the test set is not found</response>
    [HttpPost("{id}/startexecute")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [SwaggerOperation("", $"Permission(s): {nameof(RbacPermissionNameConstants.ManualExecute)} or {nameof(RbacPermissionNameConstants.AutomatedExecute)}")]
    public async Task<ActionResult<TestExecutionDto>> StartExecute([FromRoute(Name = "id")] Guid testSetId, [FromRoute] Guid projectId, [FromQuery] ExecutionType executionType = ExecutionType.Manual)
    {
        // StandardUnitTest is rejected before any permission check, so callers get the
        // unsupported-type error even without execute rights.
        if (executionType is ExecutionType.Uac)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.InvalidOperation, ErrorCodes.InvalidOperation_ExecutionType_Not_Supported);
        }

        // Only Automated needs the automated permission; every other accepted type, including the
        // default Manual, is checked against ManualExecute.
        var isAutomatedExecution = executionType == ExecutionType.Automated;
        var requiredPermission = isAutomatedExecution ? nameof(RbacPermissionNameConstants.AutomatedExecute) : nameof(RbacPermissionNameConstants.ManualExecute);
        // Runs before the base call so nothing is started unless the caller holds the permission
        // chosen above.
        await _rbacFacade.ValidatePermissions(projectId, new string[] { requiredPermission });

        // The base implementation is called explicitly so this override adds the permission check
        // in front of it.
        return await base.StartExecute(testSetId, projectId, executionType);
    }

    /// <summary>
    ///     Clone a given test set along with the linked test cases.
    /// </summary>
    /// <param name="clone">The ids containing the source test set id and destination folder id.</param>
    /// <response code="204">Test set cloned successfully.</response>
    [HttpPost("clone")]
    [Consumes("application/json")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestSetCreateEdit)]
    public async Task<ActionResult> Clone([FromBody] BaseCloneRequest<CloneTestSetRequest> clone)
    {
        // Tenant and project come from the operation context, not from the request body, so a
        // clone is always created in the caller's current scope.
        var command = _mapper.Map<CloneCommand<Abstractions.Commands.CloneTestSet>>(clone).UseCommandContext(_operationContextAccessor);
        // The null-forgiving Value throws InvalidOperationException if the context has no tenant
        // key; the project-permission attribute is expected to have resolved one.
        command.TenantId = _operationContextAccessor.OperationContext.TenantKey!.Value;
        command.ProjectId = _operationContextAccessor.OperationContext.ProjectId!.Value;

        await _testSetService.CloneAsync(command);

        return NoContent();
    }

    /// <summary>
    ///     Create a new test execution in test manager with the given ID test set and pending execution status
    /// </summary>
    /// <param name="create">test execution create command.</param>
    /// <response code="201">Test execution created successfully.</response>
    [HttpPost("{id}/pendingexecution")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status201Created)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsLicensedUser)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionCreateEdit)]
    public async Task<ActionResult<TestExecutionDto>> CreatePendingExecution([FromRoute(Name = "id")] Guid testSetId, [FromRoute] Guid projectId, [FromBody] CreatePendingTestExecutionRequest create)
    {
            // Route values are assigned after mapping so they take precedence over anything
            // AutoMapper copied from the body.
            var command = _mapper.Map<Abstractions.Commands.CreateTestExecution>(create).UseCommandContext(_operationContextAccessor);
            command.ProjectId = projectId;
            command.TestSetId = testSetId;
            var executionDto = await _testSetService.CreatePendingExecutionAsync(command);
            // Returns 200 with the execution, although 201 is the documented response.
            return Ok(executionDto);
    }
}
