/*
 * Base command for creating a local record of an Azure DevOps item. It ties a ConnectionId to the
 * item's id, revision, display URL, name and description, and to the matching TmEntityId and
 * TmProjectId. CreateAutomatedAzureDevOpsEntity extends it.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class CreateAzureDevOpsEntity : CommandBase
    {
        [JsonProperty(PropertyName = "connectionId")]
        public Guid ConnectionId { get; set; }

        /// <summary>
        /// Held as a string, like the revision and display URL, so no format is enforced on it.
        /// </summary>
        [JsonProperty(PropertyName = "azureDevOpsId")]
        public string AzureDevOpsId { get; set; }

        [JsonProperty(PropertyName = "azureDevOpsRevision")]
        public string AzureDevOpsRevision { get; set; }

        [JsonProperty(PropertyName = "azureDevOpsDisplayUrl")]
        public string AzureDevOpsDisplayUrl { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "tmEntityId")]
        public Guid TmEntityId { get; set; }

        [JsonProperty(PropertyName = "tmProjectId")]
        public Guid TmProjectId { get; set; }

        [JsonProperty(PropertyName = "token")]
        public string Token { get; set; }
    }
}
