/*
 * Carries a governance change message read from the service bus, mapping the JSON partitionId to
 * AccountId and keeping isGovernanceEnabled as a string, not a bool.
 */
using Newtonsoft.Json;
using UiPath.Orchestrator.ServiceBus.Core;

namespace UiPath.Orchestrator.AutomationOps.Core
{
    public class AutomationOpsGovernanceChangeEvent : IServiceBusEvent
    {
        [JsonProperty(PropertyName = "partitionId")]
        public string AccountId { get; set; }

        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        [JsonProperty(PropertyName = "isGovernanceEnabled")]
        public string Enabled { get; set; }
    }
}
