/*
 * Command to change a stored XRay test execution. It has no ConnectionId or ProjectId; it finds
 * the execution by TmTestExecutionId, taken from the update event's Id.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

public class UpdateXRayTestExecution : CommandBase
{
    [JsonProperty]
    public Guid TmTestExecutionId { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }

    [JsonProperty]
    public int RunId { get; set; }
}
