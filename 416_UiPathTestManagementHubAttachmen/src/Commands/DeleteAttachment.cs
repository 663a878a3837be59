/*
 * Command IAttachmentService.DeleteAsync takes, naming one attachment by its Id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

public class DeleteAttachment : CommandBase
{
    public Guid Id { get; set; }
}
