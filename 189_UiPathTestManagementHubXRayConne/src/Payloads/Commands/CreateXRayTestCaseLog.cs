/*
 * Command to record one test case result within an XRay test execution. Its members carry
 * JsonProperty so Newtonsoft.Json writes them when the command is sent.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

public class CreateXRayTestCaseLog : CommandBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public string VariationId { get; set; }
    
    /// <summary>
    /// The start and end times are nullable and may be unset, for example for a run that has not
    /// finished.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionEnd { get; set; }

    [JsonProperty]
    public Result Result { get; set; }

    [JsonProperty]
    public int RunId { get; set; }
}
