/*
 * Contract for handling an attachment created-or-updated message, reporting the outcome as a bool.
 */
using UiPath.TestManagementHub.Attachment.Abstractions.Events;

namespace UiPath.TestManagementHub.Attachment.Services;

public interface IPostProcessingService
{
    public Task<bool> ProcessAsync(AttachmentCreatedOrUpdated message);
}
