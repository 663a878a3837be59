/*
 * Serves read-only, project-scoped HTTP endpoints for test step logs: one fetches a single log by
 * id, the other lists the logs of a test case log. The class-level attributes apply to both
 * actions, requiring a signed-in user and the test-executions OAuth scope. Each action also
 * requires execution-read permission on the project. Each action passes its key straight to the
 * injected step log service and returns the result with a 200 response.
 */
using Asp.Versioning;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.Common;

namespace UiPath.TestManagementHub.TestManagement.Controllers;

/// <summary>
/// Neither action takes the {projectId} route segment as a method parameter; it is still part of
/// every URL this controller serves.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[ApiController]
[UiAuthorize(TMHPolicies.TmhPolicyIsUser)]
[OAuthAuthorize(OAuthScopeNames.TestExecutions)]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Severity.Egale)]
public class TestStepLogsController : AuthorizableControllerBase<TestStepLogsController>
{
    private readonly ITestStepLogService _testStepLogService;

    /// <summary>
    /// The logger goes to the base class, and the service is kept for both actions.
    /// </summary>
    public TestStepLogsController(ILogger<TestStepLogsController> logger, ITestStepLogService testStepService) : base(logger)
    {
        _testStepLogService = testStepService;
    }

    /// <summary>
    /// Gets a test step log by its id
    /// </summary>
    /// <response code="200">Returns the step log</response>
    /// <response code="404">If the step log is not found</response>
    [HttpGet("{id}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionRead)]
    public async Task<ActionResult<TestStepLogDto>> GetById(Guid id)
    {
        // The id is bound from the {id} route segment by matching names.
        var testStepDto = await _testStepLogService.GetByIdAsync(id);
        return Ok(testStepDto);
    }

    /// <summary>
    /// Gets all test step logs of a test case log
    /// </summary>
    /// <response code="200">Returns the test step logs</response>
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [HasPermissionOnProject(RbacPermissionNameConstants.TestExecutionRead)]
    public async Task<ActionResult<IEnumerable<TestStepLogDto>>> GetByTestCaseLogId([FromQuery] Guid testCaseLogId)
    {
        // The key comes from the query string, and whatever collection the service returns is sent
        // back as is.
        var testStepDtos = await _testStepLogService.GetByTestCaseLogId(testCaseLogId);
        return Ok(testStepDtos);
    }
}
