/*
 * Exposes HTTP endpoints under a project's migration attachment route to upload a migration
 * package file, read an attachment's metadata and stream its contents back. Each action turns
 * route and form input into a call on the injected attachment service and wraps the result in an
 * HTTP response. The operation context accessor supplies the calling user and the command context
 * for uploads. The controller keeps no state beyond the two injected services, which every action
 * shares read-only.
 */
using System;
using System.Security.Principal;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.ProjectMigration.Controllers;

[ApiController]
[UiAuthorize("IsLicensedUser")]    // license validation
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/migration/attachment")]
[OAuthAuthorize("TM.Projects")]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.Important, logParameters: true)]
public class ProjectMigrationAttachmentController : AuthorizableControllerBase<ProjectMigrationAttachmentController>
{
    private readonly IProjectMigrationAttachmentService _projectMigrationAttachmentService;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public ProjectMigrationAttachmentController(ILogger<ProjectMigrationAttachmentController> logger, IProjectMigrationAttachmentService migrationAttachmentService, IOperationContextAccessor operationContextAccessor) : base(logger)
    {
        _projectMigrationAttachmentService = migrationAttachmentService;
        _operationContextAccessor = operationContextAccessor;
    }

    /// <summary>
    /// Requests larger than 5120 * 1024 = 5,242,880 bytes (5 MiB) are rejected by the size limit
    /// before the action body runs.
    /// </summary>
    [HttpPost]
    [RequestSizeLimit(5120 * 1024)]
    [ProducesResponseType(201)]
    [ProducesResponseType(500)]
    [ProducesResponseType(401)]
    public async Task<ActionResult<ProjectMigrationAttachmentDto>> UploadAttachment([FromRoute(Name = "projectId")] Guid projectId, [FromForm] CreateProjectMigrationAttachmentRequest request)
    {
        // NOTE: We currently only have attachments for EXPORT jobs, but this could change in the future
        await using var fileStream = request.File.OpenReadStream();
        // The upload is always recorded as an export package, whatever the job. UserId stays null
        // when the operation context carries no user context. ProjectId comes from the route,
        // while the job id comes from the form.
        var command = new CreateProjectMigrationAttachment
        {
            ProjectId = projectId,
            Type = MigrationAttachmentType.ExportPackage,
            UserId = _operationContextAccessor.OperationContext.UserContext?.UserId,
            Stream = fileStream,
            FileSize = request.File.Length,
            FileName = request.File.FileName,
            ProjectMigrationJobId = request.ProjectMigrationJobId,
        }.UseCommandContext(_operationContextAccessor);
        // The await using disposes fileStream only when the method returns, so the service has to
        // finish consuming the stream inside AddAsync.
        ProjectMigrationAttachmentDto migrationAttachment = await _projectMigrationAttachmentService.AddAsync(command);

        // Returns 201 with the created attachment DTO as the body, with the location built from
        // this same upload action.
        return CreatedAtAction(nameof(UploadAttachment), migrationAttachment);
    }

    [HttpGet]
    [Route("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetById(Guid id)
    {
        var attachmentDto = await _projectMigrationAttachmentService.GetByIdAsync(id);
        return Ok(attachmentDto);
    }

    [HttpGet("{id}/download")]
    [Produces("application/octet-stream")]
    [ProducesResponseType(typeof(FileStreamResult), 200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> DownloadAttachment(Guid id)
    {
        // A null result from the service means no attachment was found and maps to 404 before any
        // stream handling.
        var downloadDto = await _projectMigrationAttachmentService.GetDownloadStreamForIdAsync(id);
        if (downloadDto is null)
        {
            return NotFound();
        }

        // Turning off response buffering sends the file to the client as it is read instead of
        // collecting it in memory first. The null-conditional chain skips this when there is no
        // HttpContext or no body feature, such as outside a real request.
        HttpContext?.Features?.Get<IHttpResponseBodyFeature>()?.DisableBuffering();
        // The file result takes ownership of the stream and disposes it after writing, and the
        // stored file name becomes the download name in Content-Disposition.
        return File(downloadDto.Stream, "application/octet-stream", downloadDto.FileName);
    }
}
