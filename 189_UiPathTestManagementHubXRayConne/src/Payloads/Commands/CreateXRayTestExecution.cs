/*
 * Command to record a hub test execution for an XRay connection. Its TmTestExecutionId comes from
 * the TestExecutionCreated event's Id.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

public class CreateXRayTestExecution : CommandBase
{
    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public Guid TmTestExecutionId { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }
    
    [JsonProperty]
    public string Name { get; set; }

    /// <summary>
    /// The start and finish times are nullable and may stay unset until the execution has them.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }
}
