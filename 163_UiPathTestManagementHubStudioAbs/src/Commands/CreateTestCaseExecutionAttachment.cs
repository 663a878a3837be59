/*
 * Attachment command tied to a test case log through TestCaseLogId.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestCaseExecutionAttachment : AttachmentBase
{
    public Guid TestCaseLogId { get; set; }
}
