/*
 * Command payload carrying the settings for creating or updating a connector configuration: server
 * and web URLs, user credentials, a project key, and several token and client-credential fields.
 * Each JSON name is fixed in camelCase by its JsonProperty attribute, so renaming a C# property
 * does not change the wire format.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Commands
{
    public class CreateOrUpdateXRayConfiguration : CommandBase
    {
        [JsonProperty("serverUrl")]
        public string ServerUrl { get; set; }

        [JsonProperty("webUrl")]
        public string WebUrl { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("projectKey")]
        public string ProjectKey { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("cloudApiToken")]
        public string CloudApiToken { get; set; }

        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("clientSecret")]
        public string ClientSecret { get; set; }

        /// <summary>
        /// StringEnumConverter puts the ConnectorType member name into JSON instead of a number, so
        /// renaming an enum member breaks payloads that already carry the old name.
        /// </summary>
        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public ConnectorType Type { get; set; }
    }
}
