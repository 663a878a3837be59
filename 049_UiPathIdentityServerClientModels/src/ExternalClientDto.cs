using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// Defines the <see cref="ExternalClientDto" />
    /// </summary>
    public class ExternalClientDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalClientDto"/> class.
        /// </summary>
        public ExternalClientDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalClientDto"/> class.
        /// </summary>
        public ExternalClientDto(string name = default(string), string id = default(string), string secret = default(string), bool? isConfidential = default(bool?), string redirectUri = default(string), IList<ExternalResourceDto> resources = default(IList<ExternalResourceDto>), IList<SecretDto> secrets = default(IList<SecretDto>))
        {
            // Nothing is validated or copied: the lists given are stored as they are, so changes
            // the caller makes to them later show through this object.
            Name = name;
            Id = id;
            Secret = secret;
            // Nullable so that "not sent" can be told apart from false; a null value is written as
            // JSON null unless the serializer settings skip nulls.
            IsConfidential = isConfidential;
            RedirectUri = redirectUri;
            // A client with no resources may hold null rather than an empty list, so readers
            // should check for null before enumerating.
            Resources = resources;
            Secrets = secrets;
        }

        /// <summary>
        /// Gets or sets name of the client.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets id of the client.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets secret of the client.
        /// </summary>
        [JsonProperty(PropertyName = "secret")]
        public string Secret { get; set; }
        /// <summary>
        /// Gets or sets isConfidential.
        /// </summary>
        [JsonProperty(PropertyName = "isConfidential")]
        public bool? IsConfidential { get; set; }
        /// <summary>
        /// Gets or sets redirection url.
        /// </summary>
        [JsonProperty(PropertyName = "redirectUri")]
        public string RedirectUri { get; set; }
        /// <summary>
        /// Gets or sets resources of the client.
        /// </summary>
        [JsonProperty(PropertyName = "resources")]
        public IList<ExternalResourceDto> Resources { get; set; }
        /// <summary>
        /// Gets or sets secrets of the client.
        /// </summary>
        [JsonProperty(PropertyName = "secrets")]
        public IList<SecretDto> Secrets { get; set; }
    }
}
