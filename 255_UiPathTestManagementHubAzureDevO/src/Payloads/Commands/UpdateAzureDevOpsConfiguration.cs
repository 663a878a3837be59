/*
 * Command with the editable connection settings. AutoMapper copies them onto
 * AzureDevOpsConnectionEntity by name. It has no Id or Token member, so this map does not supply
 * those entity fields.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
    public class UpdateAzureDevOpsConfiguration : CommandBase
    {
        [JsonProperty(PropertyName = "defectType")]
        public string DefectType { get; set; }

        [JsonProperty(PropertyName = "personalAccessToken")]
        public string PersonalAccessToken { get; set; }

        [JsonProperty(PropertyName = "projectName")]
        public string ProjectName { get; set; }

        [JsonProperty(PropertyName = "serverUrl")]
        public string ServerUrl { get; set; }
    }
}
