using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

/// <summary>
/// Attachment fields come from AttachmentBase; this adds the test set run id.
/// </summary>
public class CreateTestSetExecutionAttachment : AttachmentBase
{
    public Guid TestExecutionId { get; set; }
}
