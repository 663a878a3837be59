namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public partial class AuthenticationProviderDto
    {
        /// <summary>
        /// Initializes a new instance of the AuthenticationProviderDto class.
        /// </summary>
        public AuthenticationProviderDto()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuthenticationProviderDto class.
        /// </summary>
        public AuthenticationProviderDto(int? id = default(int?), string authenticationScheme = default(string), bool? isConnected = default(bool?))
        {
            // All three fields are nullable, so a missing JSON value becomes null rather than 0 or
            // false.
            Id = id;
            AuthenticationScheme = authenticationScheme;
            IsConnected = isConnected;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// int? keeps an absent id distinct from an id of 0.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "authenticationScheme")]
        public string AuthenticationScheme { get; set; }

        /// <summary>
        /// Three states: true, false, or null when the service does not report it.
        /// </summary>
        [JsonProperty(PropertyName = "isConnected")]
        public bool? IsConnected { get; set; }

    }
}
