/*
 * Base command for updating a local record of an Azure DevOps item identified by its string
 * AzureDevOpsId. It carries the new revision, display URL, name, description and token. Unlike the
 * create command, it has no ConnectionId or Guid ids, and PushToTmId is a string.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class UpdateAzureDevOpsEntity : CommandBase
    {
        [JsonProperty(PropertyName = "azureDevOpsId")]
        public string AzureDevOpsId { get; set; }

        [JsonProperty(PropertyName = "azureDevOpsRevision")]
        public string AzureDevOpsRevision { get; set; }

        [JsonProperty(PropertyName = "azureDevOpsDisplayUrl")]
        public string AzureDevOpsDisplayUrl { get; set; }

        [JsonProperty(PropertyName = "pushToTmId")]
        public string PushToTmId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
