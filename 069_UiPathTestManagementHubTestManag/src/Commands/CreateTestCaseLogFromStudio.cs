/*
 * Command carrying a test case result reported from Studio: ids, timing, robot and host details,
 * input and output arguments, and outcome.
 */
using System;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogFromStudio : CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public string TestCaseVersion { get; set; }
    public DateTime ExecutionEnd { get; set; }
    public DateTime ExecutionStart { get; set; }
    public Guid AutomationId { get; set; }
    /// <summary>
    /// Nullable, so a missing error flag stays distinct from false.
    /// </summary>
    public bool? HasError { get; set; }
    public string HostMachineName { get; set; }
    public string Info { get; set; }
    public string InputArguments { get; set; }
    public string OutputArguments { get; set; }
    public string RobotName { get; set; }
    public Result Result { get; set; }
    public string VariationId { get; set; }
    public string AutomationProjectName { get; set; }
    public string AutomationTestCaseName { get; set; }

    /// <summary>
    /// ExecutionType has no setter and the class has no constructor assigning it, so every instance
    /// reports Uac; the DefaultValue attribute repeats that value and must match it.
    /// </summary>
    [DefaultValue(ExecutionType.Uac)]
    public ExecutionType ExecutionType { get; } = ExecutionType.Uac;
}
