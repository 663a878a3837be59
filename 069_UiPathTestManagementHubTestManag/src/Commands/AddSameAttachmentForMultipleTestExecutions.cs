/*
 * Command that applies the attachment inherited from AttachmentBase to every listed project and
 * test-execution pair.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class AddSameAttachmentForMultipleTestExecutions : AttachmentBase
{
    public IEnumerable<(Guid ProjectId, Guid TestExecutionId)> ProjectIdsAndTestExecutionIds { get; set; }
}
