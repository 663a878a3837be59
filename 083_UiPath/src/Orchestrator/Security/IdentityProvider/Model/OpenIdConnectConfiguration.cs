using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace UiPath.Orchestrator.Security.IdentityProvider.Model
{
    /// <summary>
    /// The OpenID Connect discovery document.
    /// </summary>
    public class OpenIdConnectConfiguration
    {
        [JsonProperty("issuer"), JsonPropertyName("issuer")]
        public string Issuer { get; set; }

        [JsonProperty("jwks_uri"), JsonPropertyName("jwks_uri")]
        public string JwksUri { get; set; }

        [JsonProperty("token_endpoint"), JsonPropertyName("token_endpoint")]
        public string TokenEndpoint { get; set; }

        [JsonProperty("response_types_supported"), JsonPropertyName("response_types_supported")]
        public IList<string> ResponseTypesSupported { get; set; }

        [JsonProperty("subject_types_supported"), JsonPropertyName("subject_types_supported")]
        public IList<string> SubjectTypesSupported { get; set; }

        [JsonProperty("id_token_signing_alg_values_supported"), JsonPropertyName("id_token_signing_alg_values_supported")]
        public IList<string> IdTokenSigningAlgValuesSupported { get; set; }

        [JsonProperty("scopes_supported"), JsonPropertyName("scopes_supported")]
        public IList<string> ScopesSupported { get; set; }

        [JsonProperty("claims_supported"), JsonPropertyName("claims_supported")]
        public IList<string> ClaimsSupported { get; set; }
    }
}
