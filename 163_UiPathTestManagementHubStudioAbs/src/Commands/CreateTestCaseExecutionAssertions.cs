/*
 * Batches assertion commands under one TestCaseLogId; Assertions may be null, and each item holds
 * its own id.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestCaseExecutionAssertions : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public IEnumerable<CreateTestCaseExecutionAssertion>? Assertions { get; set; }
}
