/*
 * Two scopes, Global and Robot. Json.NET writes them as those strings, and their integer values
 * are fixed at 0 and 1.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionSettingsConfigurationScope
    {
        [EnumMember(Value = "Global")]
        Global = 0,
        [EnumMember(Value = "Robot")]
        Robot = 1
    }
}
