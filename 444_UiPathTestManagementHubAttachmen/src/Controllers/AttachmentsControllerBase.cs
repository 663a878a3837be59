/*
 * Exposes deprecated attachment HTTP endpoints that list, download, delete, update and upload
 * attachments, each delegating to an injected attachment service. Every action carries a sunset
 * filter fed by the two date constants and a Swagger note pointing clients to the matching v2
 * route. Write actions add the licensed-user policy to the class-level user and OAuth scope
 * checks. Mutating actions build a command and attach the current operation context through
 * UseCommandContext before calling the service. Upload also validates its command before the
 * service reads the file. The class is abstract, so only derived controllers are instantiated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mime;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Extensions;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Attachment.Controllers;



/// <summary>
/// These authorization and response attributes apply to every action below. Individual actions can
/// add a stricter policy on top, as delete, update and upload do with IsLicensedUser.
/// </summary>
[ApiController]
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.Attachments")]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(Severity.Informative, true)]
public abstract class AttachmentsControllerBase : AuthorizableControllerBase<AttachmentsControllerBase>
{
    /// <summary>
    /// Both constants are passed as TypeFilter arguments to ApiSunsetFilterAttribute on each
    /// action. Cloud and on-premises currently share the same value.
    /// </summary>
    private const string SunsetTimeCloud = "31st March 2023";
    private const string SunsetTimeOnPremises = "31st March 2023";

    private readonly IAttachmentService _attachmentService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IMapper _mapper;
    private readonly IValidationService _validationService;

    protected AttachmentsControllerBase(
        ILogger<AttachmentsControllerBase> logger,
        IAttachmentService attachmentService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper,
        IValidationService validationService) : base(logger)
    {
        _attachmentService = attachmentService;
        _operationContextAccessor = operationContextAccessor;
        _mapper = mapper;
        _validationService = validationService;
    }

    [HttpGet, Route("object/{id}/all")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/{id}/all", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<IEnumerable<AttachmentDto>>> GetAttachmentsByObjectId([FromRoute(Name = "id")] Guid objectId, [FromQuery] AttachmentSource? source, [FromQuery] bool includeHidden = false)
    {
        // Only a null result becomes 404. An empty collection is returned as 200 with an empty
        // list.
        var attachments = await _attachmentService.GetAttachmentsForObjectIdAsync(objectId, source, includeHidden);

        if (attachments == null)
        {
            return NotFound();
        }

        return Ok(attachments);
    }

    [HttpPost, Route("objects")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/objects", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces(MediaTypeNames.Application.Json)]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<IEnumerable<AttachmentDto>>> GetAttachmentsByObjectIds(
        [FromBody] ObjectIdsDto objectIdsDto,
        [FromQuery] AttachmentSource? source = AttachmentSource.FileStore,
        [FromQuery] bool includeHidden = false)
    {
        // When the query omits source, it defaults to FileStore rather than null, unlike the
        // single-object endpoint.
        var attachments = await _attachmentService.GetAttachmentsForObjectIdsAsync(objectIdsDto.ObjectIds, source, includeHidden);

        // Unlike the single-object endpoint, both a null and an empty result produce 404 here.
        if (attachments.IsNullOrEmpty())
        {
            return NotFound();
        }

        return Ok(attachments);
    }

    /// <summary>
    /// The response cache attribute lets only the client keep the downloaded file for 2,592,000
    /// seconds, which is 30 days.
    /// </summary>
    [HttpGet, Route("{id}/download")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/{id}/download", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [Produces(MediaTypeNames.Application.Octet)]
    [ProducesResponseType(typeof(FileStreamResult), 200)]
    [ProducesResponseType(404)]
    [ResponseCache(Duration = 2592000, Location = ResponseCacheLocation.Client)]
    public async Task<IActionResult> DownloadAttachment(Guid id)
    {
        // UserContext may be null, and the null-conditional access logs a null user id instead of
        // throwing.
        _logger.LogDebug("Download request for user {UserId} and AttachmentId: {AttachmentId}", _operationContextAccessor.OperationContext.UserContext?.UserId, id);

        var result = await _attachmentService.GetDownloadStreamForIdAsync(id);

        if (result == null)
        {
            return NotFound();
        }

        // Turning off response buffering lets the file be written to the client as the stream is
        // read, instead of first being collected in memory.
        HttpContext.Features.Get<IHttpResponseBodyFeature>().DisableBuffering();

        // The returned file result owns the stream and disposes it after writing. The file name
        // from the service becomes the download name in the response.
        return File(result.Stream, MediaTypeNames.Application.Octet, result.FileName);
    }

    [HttpDelete, Route("{id}")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/{id}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<IActionResult> DeleteAttachment(Guid id)
    {
        _logger.LogDebug("Delete request for user {UserId} and AttachmentId: {AttachmentId}", _operationContextAccessor.OperationContext.UserContext?.UserId, id);

        // The command context carries the caller's operation details into the service. Once
        // DeleteAsync completes without throwing, the action returns 204.
        var deleteCommand = new DeleteAttachment { Id = id }.UseCommandContext(_operationContextAccessor);

        await _attachmentService.DeleteAsync(deleteCommand);

        return NoContent();
    }

    [HttpPatch, Route("{id}")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/{id}", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult<AttachmentDto>> UpdateAttachment(Guid id, [FromBody] UpdateAttachmentRequest update)
    {
        #region snippet_CommandCreateAndMapping

        // Order matters here: the request is mapped first, then the context is attached, and Id is
        // assigned last. Because the route id is set after mapping, it wins over any value the
        // mapping produced.
        var cmdRaw = _mapper.Map<UpdateAttachment>(update);
        var cmd = cmdRaw.UseCommandContext(_operationContextAccessor);
        cmd.Id = id;

        #endregion
        var att = await _attachmentService.UpdateAsync(cmd);
        return Ok(att);
    }

    /// <summary>
    /// Upload/handle an attachment request
    /// </summary>
    /// <param name="msg">This is the actual binary file</param>
    [HttpPost, Route("object/{id}/upload")]
    [SwaggerOperation("", "Use this endpoint instead :- /api/v2/{projectId}/attachments/{objectType}/{id}/upload", isDeprecated: true)]
    [TypeFilter(typeof(ApiSunsetFilterAttribute), Arguments = new object[] { SunsetTimeCloud, SunsetTimeOnPremises })]
    // [FromForm] is needed to handle the binary file else says unsupported media type
    // 100 MB
    [RequestSizeLimit(100_000_000)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult<AttachmentDto>> UploadAttachment([FromRoute(Name = "id")] Guid objectId, [FromForm] UploadAttachmentRequest msg)
    {
        // Because of await using, the upload stream is disposed when the action returns.
        // HandleStreamAsync must therefore finish reading it before then.
        await using var fileStream = msg.File.OpenReadStream();

        // The extension is taken from the client file name, so "report.pdf" gives ".pdf". Size and
        // name also come straight from the uploaded form file.
        var command = new CreateAttachment
        {
            AttachmentSource = AttachmentSource.FileStore,
            ObjectId = objectId,
            UserId = _operationContextAccessor.OperationContext.UserContext?.UserId,
            Stream = fileStream,
            FileSize = msg.File.Length,
            FileName = msg.File.FileName,
            FileExtension = Path.GetExtension(msg.File.FileName),
            ObjectType = msg.ObjectType
        }.UseCommandContext(_operationContextAccessor);

        // Validation runs before the service touches the stream, so a rejected command stores
        // nothing.
        await _validationService.ValidateAsync(command, true);

        var attachment = await _attachmentService.HandleStreamAsync(command, null, null);

        return Ok(attachment);
    }
}
