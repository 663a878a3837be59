/*
 * Command that IAttachmentExpirationInfoService.DeleteAsync takes, naming one record by Id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Commands
{
    public class DeleteAttachmentExpirationInfo : CommandBase
    {
        public Guid Id { get; set; }
    }
}
