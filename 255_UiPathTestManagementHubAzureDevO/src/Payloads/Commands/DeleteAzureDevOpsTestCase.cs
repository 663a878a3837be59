/*
 * Same fields as DeleteAzureDevOpsEntity, but as a distinct type, so test case deletions are told
 * apart by message type.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class DeleteAzureDevOpsTestCase : CommandBase
    {
        [JsonProperty(PropertyName = "azureDevOpsId")]
        public string AzureDevOpsId { get; set; }

		[JsonProperty(PropertyName = "token")]
		public string Token { get; set; }
    }
}
