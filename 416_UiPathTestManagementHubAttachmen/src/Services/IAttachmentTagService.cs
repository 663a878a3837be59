/*
 * Contract whose only member deletes the tags of many attachments by their ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Services;

public interface IAttachmentTagService
{
    Task BulkDeleteByAttachmentIdsAsync(IEnumerable<Guid> attachmentIds);
}
