/*
 * Value kinds for configuration entries. Json.NET's StringEnumConverter writes them as names
 * rather than numbers. Each EnumMember value matches its member name, and the explicit numbers 0
 * to 5 fix the integer mapping.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConfigurationEntryValueType
    {
        [EnumMember(Value = "String")]
        String = 0,
        [EnumMember(Value = "Number")]
        Number = 1,
        [EnumMember(Value = "Choice")]
        Choice = 2,
        [EnumMember(Value = "Boolean")]
        Boolean = 3,
        [EnumMember(Value = "Section")]
        Section = 4,
        [EnumMember(Value = "Secret")]
        Secret = 5,
    }
}
