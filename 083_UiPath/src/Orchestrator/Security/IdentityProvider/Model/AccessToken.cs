using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace UiPath.Orchestrator.Security.IdentityProvider.Model
{
    /// <summary>
    /// An issued token, in the OAuth token response's form.
    /// </summary>
    public class AccessToken
    {
        [JsonProperty("access_token"), JsonPropertyName("access_token")]
        public string Token { get; set; }

        [JsonProperty("token_type"), JsonPropertyName("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in"), JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("scope"), JsonPropertyName("scope")]
        public string Scope { get; set; }
    }
}
