/*
 * Lists the connection states of a VPN gateway, converted to and from their EnumMember strings. A
 * JSON string other than Connecting, Failed or Connected cannot be deserialized into this type.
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
    /// Defines values for VpnGatewayConnectionState.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum VpnGatewayConnectionState
    {
        [EnumMember(Value = "Connecting")]
        Connecting,
        [EnumMember(Value = "Failed")]
        Failed,
        [EnumMember(Value = "Connected")]
        Connected
    }
}
