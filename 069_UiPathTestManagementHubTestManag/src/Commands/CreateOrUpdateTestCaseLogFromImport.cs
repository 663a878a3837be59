/*
 * Abstract command base for writing a test case log from imported results. It identifies the log
 * by test case, execution and variation, and carries timing, outcome, arguments and host details.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public abstract class CreateOrUpdateTestCaseLogFromImport : CommandBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public string VariationId { get; set; }

    /// <summary>
    /// Nullable, because an imported result may carry no automation id.
    /// </summary>
    [JsonProperty]
    public Guid? AutomationId { get; set; }

    [JsonProperty]
    public string TestCaseVersion { get; set; }

    /// <summary>
    /// Both execution times are nullable, so a log can be written without a start or end time.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionEnd { get; set; }

    [JsonProperty]
    public Result Result { get; set; }

    [JsonProperty]
    public string InputArguments { get; set; }

    [JsonProperty]
    public string OutputArguments { get; set; }

    [JsonProperty]
    public string Info { get; set; }

    [JsonProperty]
    public string HostMachineName { get; set; }

    [JsonProperty]
    public string RobotName { get; set; }

    [JsonProperty]
    public string AutomationProjectName { get; set; }

    [JsonProperty]
    public string AutomationTestCaseName { get; set; }

    /// <summary>
    /// Plain int, so a missing value arrives as 0.
    /// </summary>
    [JsonProperty]
    public int ExecutionOrder { get; set; }
}
