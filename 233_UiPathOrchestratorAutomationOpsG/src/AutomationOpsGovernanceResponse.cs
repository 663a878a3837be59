/*
 * Status reply body; JSON lacking isGovernanceEnabled deserializes to false.
 */
using Newtonsoft.Json;

namespace UiPath.Orchestrator.AutomationOps.Governance;

public class AutomationOpsGovernanceResponse
{
    [JsonProperty(PropertyName = "isGovernanceEnabled")]
    public bool IsGovernanceEnabled { get; set; }
}
