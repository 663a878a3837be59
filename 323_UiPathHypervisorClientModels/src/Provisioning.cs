/*
 * Enumerates the provisioning modes Auto, Manual and External, which Newtonsoft.Json reads and
 * writes as their EnumMember strings. Auto is member 0, so a field of this type that is never
 * assigned holds Auto.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for Provisioning.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum Provisioning
    {
        [EnumMember(Value = "Auto")]
        Auto,
        [EnumMember(Value = "Manual")]
        Manual,
        [EnumMember(Value = "External")]
        External
    }
}
