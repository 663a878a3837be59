using Newtonsoft.Json;
using System;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Defines the <see cref="ExternalIdentityProviderDto" />
    /// </summary>
    public class ExternalIdentityProviderDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderDto"/> class.
        /// </summary>
        public ExternalIdentityProviderDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalIdentityProviderDto"/> class.
        /// </summary>
        public ExternalIdentityProviderDto(int? id = default(int?), System.Guid? partitionGlobalId = default(System.Guid?), string displayName = default(string), string displayIcon = default(string), string authenticationScheme = default(string), string clientId = default(string), string clientSecret = default(string), string authority = default(string), string logoutUrl = default(string), bool? isActive = default(bool?), string settings = default(string), bool? isExclusive = default(bool?))
        {
            // Id and PartitionGlobalId are nullable, so a provider not yet stored can be sent with
            // no id and the service can assign one.
            Id = id;
            PartitionGlobalId = partitionGlobalId;
            DisplayName = displayName;
            DisplayIcon = displayIcon;
            AuthenticationScheme = authenticationScheme;
            ClientId = clientId;
            // The client secret travels in plain text inside this object, so anything that logs or
            // serializes it exposes the secret.
            ClientSecret = clientSecret;
            Authority = authority;
            LogoutUrl = logoutUrl;
            // IsActive and IsExclusive are three-state: null means the value was not given, which
            // is not the same as false.
            IsActive = isActive;
            // Settings is an opaque string; this type neither parses nor checks its contents.
            Settings = settings;
            IsExclusive = isExclusive;
        }

        /// <summary>
        /// Gets or sets the unique identifier of the ExternalIdentityProvider.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }
        /// <summary>
        /// Gets or sets the unique global identifier of the Partition that is linked to this identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }
        /// <summary>
        /// Gets or sets the name displayed in the login screen.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the display icon.
        /// </summary>
        [JsonProperty(PropertyName = "displayIcon")]
        public string DisplayIcon { get; set; }
        /// <summary>
        /// Gets or sets the authentication scheme.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationScheme")]
        public string AuthenticationScheme { get; set; }
        /// <summary>
        /// Gets or sets the client identifier configured for this external identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }
        /// <summary>
        /// Gets or sets the client secret configured for this external identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "clientSecret")]
        public string ClientSecret { get; set; }
        /// <summary>
        /// Gets or sets the authority.
        /// </summary>
        [JsonProperty(PropertyName = "authority")]
        public string Authority { get; set; }
        /// <summary>
        /// Gets or sets the logout url for this external identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "logoutUrl")]
        public string LogoutUrl { get; set; }
        /// <summary>
        /// Gets or sets the flag that indicates if the external identity provider is active or not.
        /// </summary>
        [JsonProperty(PropertyName = "isActive")]
        public bool? IsActive { get; set; }
        /// <summary>
        /// Gets or sets the additional settings for this external identity provider.
        /// </summary>
        [JsonProperty(PropertyName = "settings")]
        public string Settings { get; set; }
        /// <summary>
        /// Gets or sets the flag that indicates if this external identity provider is exclusive.
        /// </summary>
        [JsonProperty(PropertyName = "isExclusive")]
        public bool? IsExclusive { get; set; }
    }
}
