/*
 * Request switching enforced execution order on or off with one boolean.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateEnforceExecutionOrderRequest
{
    [JsonProperty("enforceExecutionOrder")]
    public bool EnforceExecutionOrder { get; set; }
}
