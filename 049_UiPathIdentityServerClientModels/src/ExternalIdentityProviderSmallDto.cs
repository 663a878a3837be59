using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Defines the <see cref="ExternalIdentityProviderSmallDto" />
    /// </summary>
    public class ExternalIdentityProviderSmallDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderSmallDto"/> class.
        /// </summary>
        public ExternalIdentityProviderSmallDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderSmallDto"/> class.
        /// </summary>
        public ExternalIdentityProviderSmallDto(int? id = default(int?), string displayName = default(string), string authenticationScheme = default(string), string authority = default(string))
        {
            // A small provider view used in OrganizationInfo, which, unlike
            // ExternalIdentityProviderModel, carries the authority but not the exclusive flag.
            Id = id;
            DisplayName = displayName;
            AuthenticationScheme = authenticationScheme;
            // The authority is kept as a raw string; it is not checked to be a valid URI.
            Authority = authority;
        }

        /// <summary>
        /// Gets or sets the unique identifier of the External Identity Provider.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }
        /// <summary>
        /// Gets or sets the name displayed in the login screen.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the authentication scheme.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationScheme")]
        public string AuthenticationScheme { get; set; }
        /// <summary>
        /// Gets or sets the authority for the identity provider
        /// </summary>
        [JsonProperty(PropertyName = "authority")]
        public string Authority { get; set; }
    }
}
