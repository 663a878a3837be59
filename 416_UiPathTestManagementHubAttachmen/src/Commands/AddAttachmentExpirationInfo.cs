/*
 * Command that IAttachmentExpirationInfoService.CreateAsync takes to record when one attachment
 * expires.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands;

public class AddAttachmentExpirationInfo : CommandBase
{
    public Guid AttachmentId { get; set; }

    public DateTime ExpirationTimestamp { get; set; }
}
