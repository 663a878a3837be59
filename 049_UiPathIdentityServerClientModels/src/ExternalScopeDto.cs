using Newtonsoft.Json;
using System;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// One scope of an external resource; its kind is carried as a nullable ApiScopeType, so an
    /// omitted type stays null.
    /// </summary>
    public class ExternalScopeDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalScopeDto"/> class.
        /// </summary>
        public ExternalScopeDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalScopeDto"/> class.
        /// </summary>
        public ExternalScopeDto(string name = default(string), string displayName = default(string), string description = default(string), ApiScopeType? type = default(ApiScopeType?))
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            // Type is an enum; how it appears in JSON depends on the serializer settings, since no
            // converter is set on this property.
            Type = type;
        }

        /// <summary>
        /// Gets or sets scope name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets displayName of the scope.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets description of the scope.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets type of the scope.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public ApiScopeType? Type { get; set; }
    }
}
