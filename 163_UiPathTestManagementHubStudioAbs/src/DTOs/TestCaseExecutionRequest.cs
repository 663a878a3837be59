/*
 * JSON body that describes one test case run; its fields mirror CreateTestCaseExecution except
 * ExecutionType, which the command fixes itself.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Studio.Abstractions.Enums;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionRequest
{
    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }

    /// <summary>
    /// Named testSetExecutionId on the wire, although the property is called TestExecutionId.
    /// </summary>
    [JsonProperty("testSetExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("testCaseVersion")]
    public string? TestCaseVersion { get; set; }

    [JsonProperty("variationId")]
    public string? VariationId { get; set; }

    [JsonProperty("automationId")]
    public Guid AutomationId { get; set; }

    [JsonProperty("packageIdentifier")]
    public string? PackageIdentifier { get; set; }

    [JsonProperty("testCaseName")]
    public string? TestCaseName { get; set; }

    /// <summary>
    /// Read and written as the names Passed or Failed, because the enum carries
    /// StringEnumConverter.
    /// </summary>
    [JsonProperty("result")]
    public ExecutionResult Result { get; set; }

    [JsonProperty("executionStart")]
    public DateTime ExecutionStart { get; set; }

    [JsonProperty("executionEnd")]
    public DateTime ExecutionEnd { get; set; }

    /// <summary>
    /// A plain bool, so a missing field reads as false, while HasError on the command is nullable.
    /// </summary>
    [JsonProperty("hasError")]
    public bool HasError { get; set; }

    [JsonProperty("hostMachineName")]
    public string? HostMachineName { get; set; }

    [JsonProperty("robotName")]
    public string? RobotName { get; set; }

    [JsonProperty("inputArguments")]
    public string? InputArguments { get; set; }

    [JsonProperty("outputArguments")]
    public string? OutputArguments { get; set; }

    [JsonProperty("info")]
    public string? Info { get; set; }
}
