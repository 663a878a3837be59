/*
 * Command IAttachmentService.DeleteByObjectIdAsync takes, naming the owning object rather than the
 * attachment.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

public class DeleteAttachmentByObjectId : CommandBase
{
    public Guid ObjectId { get; set; }
}
