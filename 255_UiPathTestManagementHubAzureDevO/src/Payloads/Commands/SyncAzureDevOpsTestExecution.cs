/*
 * Command asking for the test execution TmTestExecutionId to be synchronized, together with the
 * TmProjectId it belongs to.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class SyncAzureDevOpsTestExecution : CommandBase
    {
        [JsonProperty(PropertyName = "tmTestExecutionId")]
        public Guid TmTestExecutionId { get; set; }

        [JsonProperty(PropertyName = "tmProjectId")]
        public Guid TmProjectId { get; set; }
    }
}
