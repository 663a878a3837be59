/*
 * Command that sets the automation linked to the test case TmTestCaseId: the automation's id plus
 * its test case and project names. AutomationId is nullable, so a payload may carry no automation
 * id.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class UpdateAutomationDetails : CommandBase
    {
        [JsonProperty(PropertyName = "tmTestCaseId")]
        public Guid TmTestCaseId { get; set; }

        [JsonProperty(PropertyName = "automationId")]
        public Guid? AutomationId { get; set; }

        [JsonProperty(PropertyName = "automationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [JsonProperty(PropertyName = "automationProjectName")]
        public string AutomationProjectName { get; set; }
    }
}
