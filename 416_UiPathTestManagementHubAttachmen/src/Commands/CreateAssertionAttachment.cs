/*
 * Command that IAssertionAttachmentService.UploadAsync takes, together with a separate
 * AttachmentSource argument, to store a file Stream against one assertion.
 */
using System;
using System.IO;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

public class CreateAssertionAttachment : CommandBase
{
    public Guid AssertionId { get; set; }

    public long FileSize { get; set; }

    public string FileName { get; set; }

    public Stream Stream { get; set; }
}
