/*
 * Test case link record with its Guid Id, string AzureDevOpsId, owning ConnectionId, TmTestCaseId
 * and an optional AutomationId. AutomationId is virtual, so a subclass may override it.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs
{
    public class AzureDevOpsTestCaseDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("azureDevOpsId")]
        public string AzureDevOpsId { get; set; }
        [JsonProperty("automationId")]
        public virtual Guid? AutomationId { get; set; }
        [JsonProperty("connectionId")]
        public Guid ConnectionId { get; set; }
        [JsonProperty("tmTestCaseId")]
        public Guid TmTestCaseId { get; set; }
    }
}
