/*
 * Exposes the HTTP endpoints that Studio calls to record test runs: creating test set and test
 * case executions, posting robot logs and assertions, uploading attachments, and looking up test
 * cases by automation id. Each action turns its input into a command, either through AutoMapper or
 * by building it directly. It binds the command to the current operation through
 * UseCommandContext, passes it to IStudioService, and returns the result as 200 or an empty 204.
 * Ids taken from the route are written onto the command after mapping. The two attachment
 * endpoints read the multipart form themselves through ParseIncomingRequestAsync.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Studio.Abstractions.Commands;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.Studio.Services;
using UiPath.TestManagementHub.WebApiCommon;
using ValidationException = FluentValidation.ValidationException;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Studio.Controllers;

/// <summary>
/// API Controller: Studio.
/// </summary>
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
[ApiController]
[ApiExplorerSettings(IgnoreApi = true)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[EndpointSeverity(Common.Enums.Severity.Error, true)]
[StudioUsage]
public class StudioController : AuthorizableControllerBase<StudioController>
{

    /// <summary>
    /// Passed to every UseCommandContext call, so each command built here is bound to the current
    /// operation's context.
    /// </summary>
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IStudioService _studioService;

    /// <summary>
    /// Turns request DTOs into commands; any property the route supplies is overwritten after the
    /// mapping step.
    /// </summary>
    private readonly IMapper _mapper;
    public StudioController(
        ILogger<StudioController> logger,
        IOperationContextAccessor operationContextAccessor,
        IStudioService studioService,
        IMapper mapper) : base(logger)
    {
        _operationContextAccessor = operationContextAccessor;
        _studioService = studioService;
        _mapper = mapper;
    }

    /// <summary>
    /// Creates a new test set execution for a project.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [HttpPost("testsetExecution")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestSetExecutionDto>> TestSetExecution(
        [FromRoute]Guid projectId,
        [FromBody] TestSetExecutionRequest testSetExecutionRequest)
    {
        // UseCommandContext returns the command itself, which is why ProjectId can be set on the
        // result in the next statement.
        var command = _mapper.Map<CreateTestSetExecution>(testSetExecutionRequest).UseCommandContext(_operationContextAccessor);

        // The route projectId is assigned after mapping, so it replaces any project id the mapper
        // may have taken from the body.
        command.ProjectId = projectId;

        // The service's DTO is returned unchanged as the 200 body.
        var res = await _studioService.CreateTestSetExecutionAsync(command);
        return Ok(res);
    }

    /// <summary>
    /// Creates a test case execution for a test set execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [HttpPost("testcaseexecution")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestCaseExecutionDto>> TestCaseExecution(
        [FromBody] TestCaseExecutionRequest testCaseExecutionRequest)
    {
        // No route value is copied onto this command, so its contents come from the body and the
        // operation context alone.
        var command = _mapper.Map<CreateTestCaseExecution>(testCaseExecutionRequest).UseCommandContext(_operationContextAccessor);

        var res = await _studioService.CreateTestCaseExecutionAsync(command);

        return Ok(res);
    }

    /// <summary>
    /// Posts Robot logs for a test case execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Produces("application/json")]
    [HttpPost("testcaseexecution/{id}/robotlogs")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> RobotLogs(
        [FromRoute]Guid id,
        [FromBody] IEnumerable<CreateRobotLogsRequest> createRobotLogsRequest)
    {

        // The whole array becomes one command rather than one call per log. An empty array maps to
        // an empty sequence and is still sent to the service.
        var command = new CreateRobotLogs
        {
            RobotLogs = _mapper.Map<IEnumerable<CreateRobotLog>>(createRobotLogsRequest),
            TestCaseLogId = id // prioritize route parameter over request body parameter
        }.UseCommandContext(_operationContextAccessor);
        // Nothing from the service is returned; a completed call becomes 204 No Content.
        await _studioService.CreateRobotLogsAsync(command);
        return NoContent();
    }

    /// <summary>
    /// Posts assertion for a test case execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("application/json")]
    [Produces("application/json")]
    [HttpPost("testcaseexecution/{id}/assertions")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult> Assertions(
        [FromRoute(Name ="id")]Guid testCaseExecutionId,
        [FromBody] IEnumerable<TestCaseExecutionAssertionRequest> bulkAssertionRequest)
    {
         // The route segment named id binds to testCaseExecutionId and is set last in the
         // initializer, after the mapped assertions.
         var command = new CreateTestCaseExecutionAssertions{
            Assertions = _mapper.Map<IEnumerable<CreateTestCaseExecutionAssertion>>(bulkAssertionRequest),
            TestCaseLogId = testCaseExecutionId // prioritize route parameter over request body parameter
        }.UseCommandContext(_operationContextAccessor);

        // As with robot logs, all assertions in the body go to the service in a single call.
        await _studioService.CreateAssertionsAsync(command);
        
        return NoContent();
    }

    /// <summary>
    /// Posts assertion with attachment for a test case execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("multipart/form-data")]
    [Produces("application/json")]
    [HttpPost("testcaseexecution/{id}/assertions/upload")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestCaseExecutionAssertionDto>> AssertionWithAttachment(
        [FromRoute(Name = "id")] Guid testCaseExecutionId,
        [FromForm] TestCaseExecutionAssertionWithAttachmentRequest assertionRequest)
    {
        // The whole form model is mapped first; the file fields are then set by hand, because the
        // uploaded file is read directly rather than mapped.
        var command = _mapper.Map<CreateTestCaseExecutionAssertionWithAttachment>(assertionRequest).UseCommandContext(_operationContextAccessor);
        // A missing file does not fail here, unlike the one-file rule in
        // ParseIncomingRequestAsync. The file fields are then left as the mapper produced them.
        if (assertionRequest.File != null)
        {
            command.FileName = assertionRequest.File.FileName;
            command.FileSize = assertionRequest.File.Length;
            // The stream is opened here and handed to the command; the controller does not dispose
            // it, so its lifetime passes to the service call.
            command.Stream = assertionRequest.File.OpenReadStream();
        }
        // Set after mapping so the route id replaces any TestCaseLogId that came from the form.
        command.TestCaseLogId = testCaseExecutionId; // prioritize route parameter over request body parameter
        var resp = await _studioService.AssertionWithAttachmentAsync(command);

        return Ok(resp);
    }

    /// <summary>
    /// Posts test set execution attachment for a test set execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("multipart/form-data")]
    [Produces("application/json")]
    [HttpPost("testsetexecution/{id}/testsetexecutionattachment")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestSetExecutionAttachmentDto>> TestSetExecutionAttachment(
        [FromRoute(Name = "id")] Guid testSetExecutionId, 
        [FromForm] TestSetExecutionAttachmentRequest testSetAttReq)
    {
        // The form part named testSetExecutionAttachmentRequestMessage must hold JSON for the
        // message type, and exactly one file must be attached, or the helper throws before any
        // command is built.
        var (requestMessage, fileName, fileSize, fileStream) = await ParseIncomingRequestAsync<TestSetExecutionAttachmentRequestMessage>("testSetExecutionAttachmentRequestMessage");

        // The route id becomes TestExecutionId; only Tags are taken from the parsed message.
        var command = new CreateTestSetExecutionAttachment
        {
            TestExecutionId = testSetExecutionId,
            FileName = fileName,
            FileSize = fileSize,
            Stream = fileStream,
            Tags = requestMessage?.Tags
        }.UseCommandContext(_operationContextAccessor);

        var resp = await _studioService.CreateTestSetExecutionAttachmentAsync(command);
        
        return Ok(resp);
    }

    /// <summary>
    /// Posts test case execution attachment for a test case execution <see cref="Guid"/>.
    /// </summary>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Consumes("multipart/form-data")]
    [Produces("application/json")]
    [HttpPost("testcaseexecution/{id}/testcaseexecutionattachment")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<TestCaseExecutionAttachmentDto>> TestCaseExecutionAttachment(
        [FromRoute(Name = "id")] Guid testCaseExecutionId, 
        [FromForm] TestCaseExecutionAttachmentRequest testCaseAttReq)
    {
        // Same flow as the test set attachment, but with its own form part name and message type.
        var (requestMessage, fileName, fileSize, fileStream) = await ParseIncomingRequestAsync<TestCaseExecutionAttachmentRequestMessage>("testCaseExecutionAttachmentRequestMessage");

        // Here the route id goes to TestCaseLogId, the same property the other test case endpoints
        // fill from the route.
        var command = new CreateTestCaseExecutionAttachment
        {
            TestCaseLogId = testCaseExecutionId,
            FileName = fileName,
            FileSize = fileSize,
            Stream = fileStream,
            Tags = requestMessage?.Tags
        }.UseCommandContext(_operationContextAccessor);

        var resp = await _studioService.CreateTestCaseExecutionAttachmentAsync(command);

        return Ok(resp);
    }

    /// <summary>
    /// Gets TestCases in the project based on their AutomationIds.
    /// </summary>
    /// <returns><see cref="StudioTestCaseDto"/>.</returns>
    [UiPath.TestManagementHub.WebApiCommon.Authorization.UiAuthorize("IsLicensedUser")]
    [Produces("application/json")]
    [HttpPost]
    [Route("~/api/v{version:apiVersion}/testcases/gettestcasesbyautomationids")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [SwaggerOperation("Find TestCases based on their AutomationId", "This API will return a paginated list of TestCases present in test manager corresponding to automation IDs.", false)]
    public async Task<ActionResult<IEnumerable<StudioTestCaseDto>>> GetTestCasesByAutomationIds(
        [FromBody] IList<Guid> automationIds)
    {
        // The route template starts with ~, which drops the controller's {projectId} prefix, so
        // this lookup receives only the ids in the body and no project.
        var resp = await _studioService.GetByAutomationIdsAsync(automationIds);
        return Ok(resp);
    }

    /// <summary>
    /// Parses the incoming request from a multipart request.
    /// </summary>
    private async Task<(T requestMessage, string fileName, long fileSize, Stream fileStream)> ParseIncomingRequestAsync<T>(string multipartMessageName) where T : class, new()
    {
        // The form is read from Request directly, so the named message part and the file list can
        // be fetched by name regardless of how the action's parameters were bound.
        var formData = await Request.ReadFormAsync();
        var files = formData.Files;
        // The part named by multipartMessageName is read as a string; when it is absent the value
        // is an empty string, which then has to pass TryDeserializeToObject or the request is rejected.
        var fileRequestMessage = formData[multipartMessageName].ToString();
        // Zero files or two or more files are both rejected. This check runs before the message is
        // parsed, so a bad file count is reported even when the message is also invalid.
        if (files.Count != 1)
        {
            throw new UiPath.TestManagementHub.Common.Exceptions.CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.ArgumentValidationFailed, "AttachmentShouldHaveOneFile");
        }

        T requestMessage;
        // A message that is missing or does not deserialize into T is reported as
        // ArgumentValidationFailed.
        if (!fileRequestMessage.TryDeserializeToObject(out requestMessage))
        {
            // Each failure in this helper uses the same error code and differs only in its message
            // key, so callers tell the two cases apart by that key.
            throw new UiPath.TestManagementHub.Common.Exceptions.CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.ArgumentValidationFailed, "AttachmentRequestMessageMissingOrInvalid");
        }

        // The client-supplied name goes through PlatformAgnosticPath.GetFileName instead of being
        // stored exactly as sent.
        var fileName = Common.Helper.PlatformAgnosticPath.GetFileName(files[0].FileName);
        var fileSize = files[0].Length;
        // The stream is opened only after both checks pass, so a rejected request never leaves an
        // open stream; the caller's command takes ownership of it.
        var fileStream = files[0].OpenReadStream();

        // Callers destructure this tuple and copy the file values straight into their attachment
        // commands.
        return (requestMessage, fileName, fileSize, fileStream);
    }
}
