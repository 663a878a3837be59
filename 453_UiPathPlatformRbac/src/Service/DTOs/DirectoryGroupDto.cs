/*
 * Carries one directory identity as JSON, with property names fixed by JsonProperty attributes.
 */
using Newtonsoft.Json;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Service.DTOs
{
    public class DirectoryGroupDto
    {
        [JsonProperty("identifier")]
        public Guid Identifier { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }
        /// <summary>
        /// Unlike the RBAC DTOs, this enum has no StringEnumConverter, so Newtonsoft writes it as a
        /// number.
        /// </summary>
        [JsonProperty("objectType")]
        public IdentityObjectType ObjectType { get; set; }
    }
}
