/*
 * Settings scopes that Json.NET writes as their string names. The integer values are fixed from 0
 * (Application) to 3 (All), so reordering the members does not change them.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.Orchestrator.Client.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SettingsDtoScope
    {
        [EnumMember(Value = "Application")]
        Application = 0,
        [EnumMember(Value = "Tenant")]
        Tenant = 1,
        [EnumMember(Value = "User")]
        User = 2,
        [EnumMember(Value = "All")]
        All = 3,
    }
}
