/*
 * Command holding the settings for a new connection: its id, defect type, access token, project
 * name, server URL and token. AutoMapper copies these onto the connection entity. TmProjectId is
 * not declared here and comes from BaseProjectAwareCommand; the ConnectorCreated map fills it.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands
{
	public class CreateAzureDevOpsConnection : BaseProjectAwareCommand
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }
        [JsonProperty(PropertyName = "defectType")]
        public string DefectType { get; set; }
        [JsonProperty(PropertyName = "personalAccessToken")]
        public string PersonalAccessToken { get; set; }

		[JsonProperty(PropertyName = "projectName")]
		public string ProjectName { get; set; }

		[JsonProperty(PropertyName = "serverUrl")]
		public string ServerUrl { get; set; }

		[JsonProperty(PropertyName = "token")]
		public string Token { get; set; }
	}
}
