/*
 * Command for IAttachmentService.UpdateAsync, pairing an attachment Id with its NewFileName.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;
public class UpdateAttachment : CommandBase
{
    public Guid Id { get; set; }
    public string NewFileName { get; set; }
}
