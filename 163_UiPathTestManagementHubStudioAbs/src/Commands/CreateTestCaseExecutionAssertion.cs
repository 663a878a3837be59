/*
 * Command for one assertion outcome within a test case log; Timestamp is optional, and Succeeded
 * reads false when it is not set.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestCaseExecutionAssertion : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public string? Message { get; set; }
    public string? Payload { get; set; }
    public bool Succeeded { get; set; }
    public DateTime? Timestamp { get; set; }
}
