/*
 * Declares a single SKU value, Basic, serialized as "Basic". As the only member it is also the
 * default value, and any other SKU string in JSON fails to deserialize.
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
    /// Defines values for VpnGatewaySku.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum VpnGatewaySku
    {
        [EnumMember(Value = "Basic")]
        Basic
    }
}
