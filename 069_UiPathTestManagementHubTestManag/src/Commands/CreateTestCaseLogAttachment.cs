/*
 * Attachment command whose AttachmentBase data is tied to a test case log.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogAttachment : AttachmentBase
{
    public Guid TestCaseLogId { get; set; }
}
