/*
 * Lists the states of a VPN gateway, exchanged as their EnumMember strings. Members are numbered
 * in declaration order, so Deployed is 2 and Deploying, declared after it, is 3; code that
 * compares the integers sees that order.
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
    /// Defines values for VpnGatewayState.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum VpnGatewayState
    {
        [EnumMember(Value = "Provisioning")]
        Provisioning,
        [EnumMember(Value = "Failed")]
        Failed,
        [EnumMember(Value = "Deployed")]
        Deployed,
        [EnumMember(Value = "Deploying")]
        Deploying
    }
}
