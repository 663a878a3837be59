/*
 * Command updating one test step by id within a test case, setting its order number, description,
 * action type, expected result and clipboard data.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestStep : CommandBase
{
    public Guid Id { get; set; }
    public Guid TestCaseId { get; set; }
    public int OrderNo { get; set; }
    public string Description { get; set; }
    public string ActionType { get; set; }
    public string ExpectedResult { get; set; }
    public string  ClipboardData { get; set; }
}
