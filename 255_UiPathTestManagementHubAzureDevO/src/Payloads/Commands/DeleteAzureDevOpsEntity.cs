/*
 * Command naming an Azure DevOps item to delete by its string id, with a token carried alongside
 * under camelCase JSON names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class DeleteAzureDevOpsEntity : CommandBase
    {
        [JsonProperty(PropertyName = "azureDevOpsId")]
        public string AzureDevOpsId { get; set; }

		[JsonProperty(PropertyName = "token")]
		public string Token { get; set; }
    }
}
