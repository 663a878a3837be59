/*
 * Links a requirement's Guid Id to its string AzureDevOpsId and to the ConnectionId it belongs to,
 * each under a camelCase JSON name.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs
{
    public class AzureDevOpsRequirementDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("azureDevOpsId")]
        public string AzureDevOpsId { get; set; }
        [JsonProperty("connectionId")]
        public Guid ConnectionId { get; set; }
    }
}
