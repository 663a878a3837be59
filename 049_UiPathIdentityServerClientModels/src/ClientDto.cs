namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class ClientDto
    {
        /// <summary>
        /// Initializes a new instance of the ClientDto class.
        /// </summary>
        public ClientDto()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ClientDto class.
        /// </summary>
        public ClientDto(string clientId = default(string), string name = default(string), IList<SecretDto> secrets = default(IList<SecretDto>))
        {
            // All arguments are optional. The secrets list is stored as given, not copied.
            ClientId = clientId;
            Name = name;
            Secrets = secrets;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "clientId")]
        public string ClientId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Null when the JSON has no secrets. An empty list stays empty rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "secrets")]
        public IList<SecretDto> Secrets { get; set; }

    }
}
