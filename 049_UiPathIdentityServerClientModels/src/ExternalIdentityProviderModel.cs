using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Defines the <see cref="ExternalIdentityProviderModel" />
    /// </summary>
    public class ExternalIdentityProviderModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderModel"/> class.
        /// </summary>
        public ExternalIdentityProviderModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderModel"/> class.
        /// </summary>
        public ExternalIdentityProviderModel(int? id = default(int?), string displayName = default(string), string authenticationScheme = default(string), bool? isExclusive = default(bool?))
        {
            // A reduced view of an external provider for the login screen, with no secret,
            // authority or partition; all fields are optional.
            Id = id;
            DisplayName = displayName;
            AuthenticationScheme = authenticationScheme;
            // Null here means the exclusive flag was not sent, not that the provider is
            // non-exclusive.
            IsExclusive = isExclusive;
        }

        /// <summary>
        /// Gets or sets the id of the External Identity Provider.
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
        /// Gets or sets the flag that tells if the external identity provider is exclusive or not.
        /// </summary>
        [JsonProperty(PropertyName = "isExclusive")]
        public bool? IsExclusive { get; set; }
    }
}
