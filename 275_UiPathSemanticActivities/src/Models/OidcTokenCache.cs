/*
 * Holds an ID token and a refresh token, serialized by Newtonsoft.Json under the names idToken and
 * refreshToken.
 */
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models
{
    internal class OidcTokenCache
    {
        [JsonProperty("idToken")]
        public string IdToken { get; set; }

        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }
    }
}
