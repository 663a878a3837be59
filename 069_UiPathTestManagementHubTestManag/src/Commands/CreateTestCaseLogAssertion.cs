/*
 * Command for one assertion result under a test case log; Id and Timestamp are nullable, so
 * callers may leave them unset.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogAssertion : CommandBase
{
    public Guid? Id { get; set; }
    public Guid TestCaseLogId { get; set; }
    public string Message { get; set; }
    public string Payload { get; set; }
    public bool Succeeded { get; set; }
    public bool HasAttachment { get; set; }
    public DateTime? Timestamp { get; set; }
}
