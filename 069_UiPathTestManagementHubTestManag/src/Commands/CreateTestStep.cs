/*
 * Command adding a step to a test case at OrderNo, with description, action type, expected result
 * and clipboard data.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestStep : CommandBase
{
    public Guid TestCaseId { get; set; }
    public int OrderNo { get; set; }
    public string Description { get; set; }
    public string ActionType { get; set; }
    public string ExpectedResult { get; set; }
    public string ClipboardData { get; set; }
}
