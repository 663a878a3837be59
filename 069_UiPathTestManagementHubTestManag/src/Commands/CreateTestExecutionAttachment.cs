/*
 * Attachment command whose AttachmentBase data is tied to a test execution.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestExecutionAttachment : AttachmentBase
{
    public Guid TestExecutionId { get; set; }
}
