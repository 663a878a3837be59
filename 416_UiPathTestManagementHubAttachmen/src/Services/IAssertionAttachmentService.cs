/*
 * Contract for files attached to assertions. It uploads from a CreateAssertionAttachment,
 * downloads by assertion id or by attachment id, and pages through attachments for several
 * assertions at once. It also deletes in bulk by object ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Services;

public interface IAssertionAttachmentService
{
    Task<AssertionAttachmentDto> UploadAsync(CreateAssertionAttachment cmd, AttachmentSource source);
    Task<DownloadDto> GetDownloadStreamForAssertionIdAsync(Guid assertionId);

    /// <summary>
    /// Takes object ids, not attachment ids, like the method of the same name on
    /// IAttachmentService.
    /// </summary>
    Task BulkDeleteByObjectIdsAsync(IEnumerable<Guid> objectIds);

    Task<DownloadDto> DownloadByIdAsync(Guid id);

    Task<PagingModel<AssertionAttachmentDto>> GetAssertionAttachmentsByAssertionIdsAsync(IEnumerable<Guid> assertionIds, PagingSortingRequestModel request);
}
