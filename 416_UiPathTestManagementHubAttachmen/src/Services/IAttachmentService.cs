/*
 * Main contract for attachments owned by other objects. It stores an incoming stream, copies,
 * downloads, renames, and deletes one attachment, an owner's attachments, or attachments in bulk.
 * Owner-based queries take an optional AttachmentSource and an includeHidden flag that defaults to
 * false. GetFilteredAsync instead takes the whole AttachmentsRequestModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Services;

public interface IAttachmentService
{
    public Task<AttachmentDto> HandleStreamAsync(CreateAttachment cmd, string[] allowedFileTypes = null, Guid? objProjectId = null);

    public Task<AttachmentDto> CopyAsync(CopyAttachment cmd);

    public Task<DownloadDto> GetDownloadStreamForIdAsync(Guid id);

    public Task DeleteAsync(DeleteAttachment cmd);

    public Task DeleteByObjectIdAsync(DeleteAttachmentByObjectId cmd);

    public Task<AttachmentDto> UpdateAsync(UpdateAttachment cmd);

    public Task<IEnumerable<AttachmentDto>> GetAttachmentsForObjectIdAsync(Guid objectId, AttachmentSource? source, bool includeHidden = false);

    /// <summary>
    /// Count counterpart of GetAttachmentsForObjectIdAsync, with the same filter parameters and
    /// defaults.
    /// </summary>
    public Task<int> GetAttachmentsCountForObjectIdAsync(Guid objectId, AttachmentSource? source, bool includeHidden = false);

    public Task<IEnumerable<AttachmentDto>> GetAttachmentsForObjectIdsAsync(IEnumerable<Guid> objectIds, AttachmentSource? source, bool includeHidden = false);

    public Task<PagingModel<AttachmentDto>> GetPagedAttachmentsForObjectIdsAsync(IEnumerable<Guid> objectIds, PagingSortingRequestModel pagingSortingRequest, AttachmentSource? source, bool includeHidden = false);
    /// <summary>
    /// Works at tenant scope, taking only a tenant id rather than an object or attachment.
    /// </summary>
    Task DeleteTenantFolderAsync(Guid tenantId);

    public Task<PagingModel<AttachmentDto>> GetFilteredAsync(AttachmentsRequestModel requestModel);

    /// <summary>
    /// Bulk counterpart of DeleteByObjectIdAsync, taking raw ids instead of a command.
    /// </summary>
    Task BulkDeleteByObjectIdsAsync(IEnumerable<Guid> objectIds);
}
