/*
 * Command that records one finished test case run: which test case and automation it was, its
 * result and timing, the host and robot it ran on, and its argument text.
 */
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Studio.Abstractions.Enums;

namespace UiPath.TestManagementHub.Studio.Abstractions.Commands;

public class CreateTestCaseExecution : CommandBase
{
    /// <summary>
    /// There is no setter, so every instance reports Uac; the DefaultValue attribute names the same
    /// value, which Newtonsoft can use to skip writing it.
    /// </summary>
    [DefaultValue(ExecutionType.Uac)]
    public ExecutionType ExecutionType { get;} = ExecutionType.Uac;
    public Guid AutomationId { get; set; }
    public DateTime ExecutionEnd { get; set; }
    public DateTime ExecutionStart { get; set; }
    public ExecutionResult Result { get; set; }
    public Guid TestCaseId { get; set; }
    public string? TestCaseName { get; set; }
    public string? PackageIdentifier { get; set; }
    public Guid TestExecutionId { get; set; }
    /// <summary>
    /// Nullable here, unlike the plain bool in the request, so null means the value was never set.
    /// </summary>
    public bool? HasError { get; set; }
    public string? HostMachineName { get; set; }
    public string? Info { get; set; }
    public string? InputArguments { get; set; }
    public string? OutputArguments { get; set; }
    public string? RobotName { get; set; }
    public string? TestCaseVersion { get; set; }
    public string? VariationId { get; set; }
}
