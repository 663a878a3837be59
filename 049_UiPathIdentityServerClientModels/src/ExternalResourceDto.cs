using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// One API resource of an external client, with the scopes it exposes; a null Scopes list means
    /// none were sent.
    /// </summary>
    public class ExternalResourceDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalResourceDto"/> class.
        /// </summary>
        public ExternalResourceDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalResourceDto"/> class.
        /// </summary>
        public ExternalResourceDto(string name = default(string), string displayName = default(string), string description = default(string), IList<ExternalScopeDto> scopes = default(IList<ExternalScopeDto>))
        {
            // All values are stored as given, with no check for duplicate scope names or missing
            // fields.
            Name = name;
            DisplayName = displayName;
            Description = description;
            Scopes = scopes;
        }

        /// <summary>
        /// Gets or sets api resource name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets displayName of the api resource.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets description of the api resource.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets scopes of the api resource.
        /// </summary>
        [JsonProperty(PropertyName = "scopes")]
        public IList<ExternalScopeDto> Scopes { get; set; }
    }
}
