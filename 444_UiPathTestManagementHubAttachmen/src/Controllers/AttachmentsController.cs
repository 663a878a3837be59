using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.Attachment.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/[controller]")]
public class AttachmentsController : AttachmentsControllerBase
{
    private readonly IAttachmentService _attachmentService;
    private readonly IRbacFacade _rbacFacade;

    /// <summary>
    /// Maps each object type to the permission needed to read its attachments. A type missing here
    /// is refused with 400 by every read action. The three execution types all share
    /// TestExecution.Read.
    /// </summary>
    private readonly Dictionary<ObjectType, string> _objectTypeToPermissionMapperRead = new()
    {
        { ObjectType.Project, "Project.Read" },
        { ObjectType.Requirement, "Requirement.Read" },
        { ObjectType.TestCase, "TestCase.Read" },
        { ObjectType.TestSet, "TestSet.Read" },
        { ObjectType.TestSetExecution, "TestExecution.Read" },
        { ObjectType.TestCaseExecution, "TestExecution.Read" },
        { ObjectType.TestExecution, "TestExecution.Read" },
    };

    /// <summary>
    /// Maps each object type to the permission needed to change its attachments. TestSetExecution
    /// needs ManualExecute here, unlike the other execution types. A type must appear in this map,
    /// not just the read map, before delete, relink or upload accept it.
    /// </summary>
    private readonly Dictionary<ObjectType, string> _objectTypeToPermissionMapperEdit = new()
    {
        { ObjectType.Project, "Project.Edit" },
        { ObjectType.Requirement, "Requirement.Create_Edit" },
        { ObjectType.TestCase, "TestCase.Create_Edit" },
        { ObjectType.TestSet, "TestSet.Create_Edit" },
        { ObjectType.TestSetExecution, "ManualExecute" },
        { ObjectType.TestCaseExecution, "TestExecution.Create_Edit" },
        { ObjectType.TestExecution, "TestExecution.Create_Edit" },
    };
    
    public AttachmentsController(ILogger<AttachmentsController> logger,
        IAttachmentService attachmentService,
        IOperationContextAccessor operationContextAccessor,
        IMapper mapper,
        IValidationService validationService,
        IRbacFacade rbacFacade)
        : base(logger, attachmentService, operationContextAccessor, mapper, validationService)
    {
        _attachmentService = attachmentService;
        _rbacFacade = rbacFacade;
    }

    /// <summary>
    /// Gets a list of attachments associated with given object ids and object type.
    /// The list can be filtered by attachment source.
    /// </summary>
    /// <param name="objectType">Object type used to filter the search</param>
    /// <param name="projectId">project Id</param>
    /// <param name="objectIdsDto">Comma-separated list of requirements, test cases, test sets or test execution ids</param>
    /// <param name="source">Classifier for the file type</param>
    /// <param name="includeHidden">Optional</param>
    /// <returns>List of attachments associated with the given object ids</returns>
    [HttpPost("{objectType}/objects")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<IEnumerable<AttachmentDto>>> GetAttachmentsByObjectIds(
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId,
        [FromBody] ObjectIdsDto objectIdsDto,
        [FromQuery] AttachmentSource? source = AttachmentSource.FileStore,
        [FromQuery] bool includeHidden = false)
    {
        // This key check must come before the indexer below. Indexing a Dictionary with a missing
        // key throws KeyNotFoundException, which would surface as a server error instead of 400.
        if (!_objectTypeToPermissionMapperRead.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }


        // The permission check runs before any attachment data is touched. It is checked at the
        // project level only; the object ids in the body are not tied to the project or the type
        // here.
        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperRead[objectType]);

        // If the query omits source, the default Editor applies. The other read actions receive
        // null when source is missing.
        return await base.GetAttachmentsByObjectIds(objectIdsDto, source, includeHidden);
    }

    /// <summary>
    /// Returns a list of attachments matching the given object ID.
    /// If an attachment has an empty object ID, it will not be fetched.
    /// </summary>
    /// <param name="objectId">Requirement, Test Case, Test Set or Test Execution ID</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    /// <param name="source">Classifier for the file type</param>
    /// <param name="includeHidden">Optional</param>
    /// <returns>List of attachments associated with given task and id</returns>
    [HttpGet("{objectType}/{id}/all")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<IEnumerable<AttachmentDto>>> GetAttachmentsByObjectId(
        [FromRoute(Name = "id")] Guid objectId,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId,
        [FromQuery] AttachmentSource? source,
        [FromQuery] bool includeHidden = false)
    {
        if (!_objectTypeToPermissionMapperRead.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperRead[objectType]);
        // With three arguments this call binds to the inherited overload, not to this action, so
        // it does not recurse. Changing the base signature to match this one would make it call
        // itself.
        return await GetAttachmentsByObjectId(objectId, source, includeHidden);
    }

    /// <summary>
    /// Gets a count of attachments associated with a given object id.
    /// </summary>
    /// <param name="objectId">Requirement, Test Case, Test Set or Test Execution ID</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    /// <param name="source">Classifier for the file type</param>
    /// <param name="includeHidden">Optional</param>
    /// <returns>Count of associated attachments</returns>
    [HttpGet("{objectType}/{id}/count")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ApiExplorerSettings(IgnoreApi = true)]
    public async Task<ActionResult<int>> GetAttachmentsCountByObjectId(
        [FromRoute(Name = "id")] Guid objectId,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId,
        [FromQuery] AttachmentSource? source,
        [FromQuery] bool includeHidden = false)
    {
        // Same guard as the other read actions, so an unsupported type gets 400 before the
        // permission lookup.
        if (!_objectTypeToPermissionMapperRead.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperRead[objectType]);
        // The count is filtered by objectId, source and includeHidden only. objectType only
        // chooses which permission is checked.
        var count = await _attachmentService.GetAttachmentsCountForObjectIdAsync(objectId, source, includeHidden);
        return Ok(count);
    }

    /// <summary>
    /// Downloads an attachment
    /// </summary>
    /// <param name="id">Attachment ID</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    /// <returns>The attachment file</returns>
    [HttpGet("{objectType}/{id}/download")]
    [Produces("application/octet-stream")]
    [ProducesResponseType(typeof(FileStreamResult), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ResponseCache(Duration = 2592000, Location = ResponseCacheLocation.Client)] // 30 days expire period
    public async Task<IActionResult> DownloadAttachment(
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId)
    {
        // The type check and permission check run before the cached file is produced. A response
        // served from the client's own cache skips them for the 30 days set above.
        if (!_objectTypeToPermissionMapperRead.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperRead[objectType]);
        // The file is found by attachment id alone. objectType only chooses the read permission
        // and is not matched against the attachment.
        return await DownloadAttachment(id);
    }

    /// <summary>
    /// Deletes an attachment
    /// </summary>
    /// <param name="id">Attachment ID</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    [HttpDelete("{objectType}/{id}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<IActionResult> DeleteAttachment(
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId)
    {
        // Delete, relink and upload use the edit map, so a type readable but not editable would be
        // refused with 400 here.
        if (!_objectTypeToPermissionMapperEdit.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        // The edit permission is validated before the base delete runs, so a caller without it
        // never reaches storage.
        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperEdit[objectType]);
        return await DeleteAttachment(id);
    }

    /// <summary>
    /// Updated objectId relationship for the given attachment
    /// </summary>
    /// <param name="id">Attachment ID</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    /// <param name="update">Input model for the operation, containing the new ObjectId</param>
    /// <returns>The updated attachment</returns>
    [HttpPatch("{objectType}/{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult<AttachmentDto>> UpdateAttachment(
        [FromRoute(Name = "id")] Guid id,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId,
        [FromBody] UpdateAttachmentRequest update)
    {
        // Relinking checks the edit permission only for the type in the route. The new ObjectId in
        // the body is passed through without a separate permission check for its own type.
        if (!_objectTypeToPermissionMapperEdit.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        // The check happens before the base update, so the attachment's link changes only after
        // the permission passes.
        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperEdit[objectType]);
        return await UpdateAttachment(id, update);
    }

    /// <summary>
    /// Uploads attachment to the given object (Requirement, Test Set, Test Case, Test Set Execution) with specified id
    /// </summary>
    /// <param name="objectId">Requirement, Test Case, Test Set or Test Execution Id</param>
    /// <param name="objectType">Requirement, Test Case, Test Set or Test Execution</param>
    /// <param name="projectId">project Id</param>
    /// <param name="msg">Input model for the upload operation</param>
    /// <returns>The uploaded attachment</returns>
    [HttpPost("{objectType}/{id}/upload")]
    [ProducesResponseType(400)]
    [RequestSizeLimit(100000000)] // 100 MB
    [UiAuthorize("IsLicensedUser")]
    public async Task<ActionResult<AttachmentDto>> UploadAttachment(
        [FromRoute(Name = "id")] Guid objectId,
        [FromRoute(Name = nameof(objectType))] ObjectType objectType,
        [FromRoute(Name = nameof(projectId))] Guid projectId,
        [FromForm]
        UploadAttachmentRequest msg)
    {
        // The request body is bound before this action runs and is capped by the size limit above,
        // at 100,000,000 bytes. The type and permission checks come after that binding.
        if (!_objectTypeToPermissionMapperEdit.ContainsKey(objectType))
        {
            return BadRequest(ErrorCodes.InvalidOperation_ObjectType_Not_Supported);
        }

        // Upload needs the edit permission. For a test set execution that means ManualExecute
        // rather than TestExecution.Create_Edit.
        await _rbacFacade.ValidatePermissions(projectId, _objectTypeToPermissionMapperEdit[objectType]);
        // The attachment is stored against objectId from the route. objectType is not passed on,
        // so it affects only which permission is required.
        return await UploadAttachment(objectId, msg);
    }
}
