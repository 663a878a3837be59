/*
 * Extends the entity-creation command with three optional automation fields under camelCase JSON
 * names. AutomationId is nullable, so a created entity need not reference an automation.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class CreateAutomatedAzureDevOpsEntity : CreateAzureDevOpsEntity
    {
        [JsonProperty(PropertyName = "automationId")]
        public Guid? AutomationId { get; set; }

        [JsonProperty(PropertyName = "automationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [JsonProperty(PropertyName = "automationProjectName")]
        public string AutomationProjectName { get; set; }
    }
}
