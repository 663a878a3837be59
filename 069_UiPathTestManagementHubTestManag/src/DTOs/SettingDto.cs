/*
 * Holds one setting as a key, a scope and a value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class SettingDto
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("scope")]
        public SettingScope Scope { get; set; }

        /// <summary>
        /// A JToken lets the value be any JSON shape, such as a string, number, object or array,
        /// with no fixed type.
        /// </summary>
        [JsonProperty("value")]
        public JToken Value { get; set; }
    }
}
