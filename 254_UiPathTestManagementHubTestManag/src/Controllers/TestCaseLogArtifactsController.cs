/*
 * Serves read-only artifacts of one test case log within a project: its assertions, an assertion
 * screenshot, robot logs and the test case execution record. The log id comes from the route and
 * is passed to the artifacts service. The screenshot is the exception: it is fetched by assertion
 * id through the assertion attachment service proxy. Every action requires TestExecution.Read on
 * the project from the route, on top of the class-level scope and licensed-user checks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;
using UiPath.TestManagementHub.Attachment.Abstractions.Services; 
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Controllers;


[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[ApiController]
[OAuthAuthorize("TM.TestExecutions")]
[UiAuthorize("IsLicensedUser")]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(UiPath.TestManagementHub.Common.Enums.Severity.Verbose, executeAction: false)]
public class TestCaseLogArtifactsController : AuthorizableControllerBase<TestCaseLogArtifactsController>
{
    private readonly ITestCaseLogArtifactsService _testCaseLogArtifactsService;
    /// <summary>
    /// This field holds a proxy; the attachment service itself is reached through its Service
    /// property each time it is called.
    /// </summary>
    private readonly IServiceProxy<IAssertionAttachmentService> _assertionAttachmentService;
    public TestCaseLogArtifactsController(
        ILogger<TestCaseLogArtifactsController> logger,
        ITestCaseLogArtifactsService testCaseLogArtifactsService,
        IServiceProxy<IAssertionAttachmentService> assertionAttachmentService,
        IOperationContextAccessor operationContextAccessor) : base(logger)
    {
        _testCaseLogArtifactsService = testCaseLogArtifactsService;
        _assertionAttachmentService = assertionAttachmentService;
    }
    /// <summary>
    /// The FromRoute name must match the template segment id. The C# parameter name can change
    /// freely, but renaming the template segment breaks binding.
    /// </summary>
    [HttpGet("{id}/assertions")]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<IEnumerable<TestCaseLogAssertionDto>>> GetAssertions([FromRoute(Name = "id")] Guid testCaseLogId)
    {
        var assertions = await _testCaseLogArtifactsService.GetAssertionsByTestCaseLogIdAsync(testCaseLogId);
        return Ok(assertions);
    }
    
    [HttpGet("{id}/assertions/{assertionId}/downloadscreenshot")]
    [ProducesResponseType(typeof(FileStreamResult), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ResponseCache(Duration = 2592000, Location = ResponseCacheLocation.Client)] // 30 days
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<IActionResult> DownloadScreenshot([FromRoute(Name = "id")] Guid testCaseLogId, [FromRoute(Name = "assertionId")] Guid assertionId)
    {
        // The screenshot stream is looked up by assertionId alone.
        var downloadDto = await _assertionAttachmentService.Service.GetDownloadStreamForAssertionIdAsync(assertionId);
        // The service returns null when there is no screenshot, and the action maps that to 404.
        if (downloadDto == null)
        {
            return NotFound();
        }
        // The stream is handed to the file result, which writes it to the response and disposes it
        // afterwards. The content type is always image/jpeg, whatever the stored data is.
        return File(downloadDto.Stream, "image/jpeg");
    }
    
    /// <summary>
    /// This endpoint is hidden from API explorer output, as is the execution endpoint below. It
    /// never returns NotFound itself, so the declared 404 can only come from outside this method.
    /// </summary>
    [HttpGet("{id}/robotlogs")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<IEnumerable<RobotLogDto>>> GetRobotLogs([FromRoute] Guid id)
    {
        var robotLogs = await _testCaseLogArtifactsService.GetRobotLogsByTestCaseLogIdAsync(id);
        return Ok(robotLogs);
    }
    
    /// <summary>
    /// The service result is returned as-is under 200, even when the service yields nothing.
    /// </summary>
    [HttpGet("{id}/testcaseexecution")]
    [ApiExplorerSettings(IgnoreApi = true)]
    [Produces("application/json")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [HasPermissionOnProject("TestExecution.Read")]
    public async Task<ActionResult<TestCaseLogDto>> GetTestCaseExecution([FromRoute] Guid id)
    {
        var testCaseLogDto = await _testCaseLogArtifactsService.GetTestCaseExecutionByTestCaseLogIdAsync(id);
        return Ok(testCaseLogDto);
    }
}
