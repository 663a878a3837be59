/*
 * Data-transfer shape of a connection: endpoints, credentials, Jira project key, linked project
 * id, encryption kind and connector type. JSON names mix snake_case, camelCase and bare property
 * names, each set by its attribute, so any reader of this JSON depends on those exact spellings.
 * ToString gives a redacted JSON form.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs
{
    public class XRayConnectionDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty("server_url")]
        public string ServerUrl { get; set; }

        [JsonProperty("web_url")]
        public string WebUrl { get; set; }

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string Password { get; set; }

        [JsonProperty("cloudApiToken")]
        public string CloudApiToken { get; set; }

        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        [JsonProperty("clientSecret")]
        public string ClientSecret { get; set; }

        [JsonProperty("project_key")]
        public string ProjectKey { get; set; }

        [JsonProperty("tm_project_id")]
        public Guid TmProjectId { get; set; }

        [JsonProperty]
        public string Token { get; set; }

        /// <summary>
        /// This enum has no converter, so it is written as its numeric value, while Type below is
        /// written by name.
        /// </summary>
        [JsonProperty]
        public EncryptionType EncryptionType { get; set; }

        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        public ConnectorType Type { get; set; }

        /// <summary>
        /// The text leaves out Password, Token, CloudApiToken and ClientSecret, so
        /// anything that logs this object does not write them out.
        /// </summary>
        public override string ToString()
        {
            // A shallow copy is cleared instead of this instance, so the caller's object keeps its
            // secrets after being logged.
            var copy = (XRayConnectionDto)MemberwiseClone();
            // The chained assignment nulls all four secret fields on the copy; with default
            // serializer settings they still show up in the output, as null entries.
            copy.Password = copy.Token = copy.CloudApiToken = copy.ClientSecret = null;
            return JsonConvert.SerializeObject(copy);
        }
    }
}
