/*
 * Command for logging one run of a test case inside a test execution, keyed by test case,
 * execution and RunId.
 */
using System;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLog : CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public string TestCaseVersion { get; set; }
    public int RunId { get; set; }

    /// <summary>
    /// The attribute and the initializer both name Manual, so they must be changed together.
    /// </summary>
    [DefaultValue(ExecutionType.Manual)]
    public ExecutionType ExecutionType { get; set; } = ExecutionType.Manual;

    public string ExternalTestExecutionId { get; set; }
    public Guid? AutomationId { get; set; }
}
