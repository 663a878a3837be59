/*
 * Extends the entity-update command with the same three optional automation fields and JSON names
 * as CreateAutomatedAzureDevOpsEntity, so create and update payloads agree.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class UpdateAutomatedAzureDevOpsEntity : UpdateAzureDevOpsEntity
    {
        [JsonProperty(PropertyName = "automationId")]
        public Guid? AutomationId { get; set; }

        [JsonProperty(PropertyName = "automationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [JsonProperty(PropertyName = "automationProjectName")]
        public string AutomationProjectName { get; set; }
    }
}
