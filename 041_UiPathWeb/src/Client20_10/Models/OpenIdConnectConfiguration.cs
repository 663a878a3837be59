/*
 * Holds the fields of an OpenID Connect discovery document so Json.NET can map them to and from
 * JSON. The full constructor copies each optional argument into the matching property and then
 * calls CustomInit, a partial hook that does nothing unless another part of the class defines it.
 * The JsonProperty attributes bind the PascalCase C# names to the snake_case keys of the discovery
 * format.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Defines OIDC discovery configuration model
    /// </summary>
    public partial class OpenIdConnectConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the OpenIdConnectConfiguration class.
        /// </summary>
        public OpenIdConnectConfiguration()
        {
          // Json.NET uses this parameterless constructor when reading JSON, then fills only the
          // properties whose keys are present.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the OpenIdConnectConfiguration class.
        /// </summary>
        public OpenIdConnectConfiguration(string issuer = default(string), string jwksUri = default(string), string authorizationEndpoint = default(string), string tokenEndpoint = default(string), IList<string> responseTypesSupported = default(IList<string>), IList<string> subjectTypesSupported = default(IList<string>), IList<string> idTokenSigningAlgValuesSupported = default(IList<string>), IList<string> claimsSupported = default(IList<string>))
        {
            Issuer = issuer;
            JwksUri = jwksUri;
            AuthorizationEndpoint = authorizationEndpoint;
            TokenEndpoint = tokenEndpoint;
            ResponseTypesSupported = responseTypesSupported;
            SubjectTypesSupported = subjectTypesSupported;
            IdTokenSigningAlgValuesSupported = idTokenSigningAlgValuesSupported;
            ClaimsSupported = claimsSupported;
            // CustomInit runs after all assignments, so anything it sets wins over the constructor
            // arguments.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "issuer")]
        public string Issuer { get; set; }

        /// <summary>
        /// Maps to the jwks_uri key. Changing a PropertyName changes which key is read and written,
        /// so these strings must match the discovery format exactly.
        /// </summary>
        [JsonProperty(PropertyName = "jwks_uri")]
        public string JwksUri { get; set; }

        [JsonProperty(PropertyName = "authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }

        [JsonProperty(PropertyName = "token_endpoint")]
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// A list whose key is missing from the JSON stays null rather than empty, so callers must
        /// check it before iterating.
        /// </summary>
        [JsonProperty(PropertyName = "response_types_supported")]
        public IList<string> ResponseTypesSupported { get; set; }

        [JsonProperty(PropertyName = "subject_types_supported")]
        public IList<string> SubjectTypesSupported { get; set; }

        [JsonProperty(PropertyName = "id_token_signing_alg_values_supported")]
        public IList<string> IdTokenSigningAlgValuesSupported { get; set; }

        [JsonProperty(PropertyName = "claims_supported")]
        public IList<string> ClaimsSupported { get; set; }

    }
}
