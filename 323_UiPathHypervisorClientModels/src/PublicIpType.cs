/*
 * Holds the two public IP kinds, written to JSON as "Dynamic" or "Static". Because Dynamic is
 * declared first, a field left unassigned in C# reads as Dynamic.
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
    /// Defines values for PublicIpType.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum PublicIpType
    {
        [EnumMember(Value = "Dynamic")]
        Dynamic,
        [EnumMember(Value = "Static")]
        Static
    }
}
