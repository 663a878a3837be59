/*
 * Lists the two gateway kinds and converts them to and from JSON strings. StringEnumConverter
 * writes the EnumMember names "Vpn" and "ExpressRoute". The extension methods provide the same
 * mapping by hand, yielding null for null, unknown or undefined input.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for VpnGatewayType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VpnGatewayType
    {
        [EnumMember(Value = "Vpn")]
        Vpn = 0,
        [EnumMember(Value = "ExpressRoute")]
        ExpressRoute = 1
    }
    internal static partial class VpnGatewayTypeEnumExtension
    {
        internal static string ToSerializedValue(this VpnGatewayType? value)
        {
            // Null yields null; otherwise the unwrapped value goes through the switch overload.
            return value == null ? null : ((VpnGatewayType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this VpnGatewayType value)
        {
            switch( value )
            {
                case VpnGatewayType.Vpn:
                    return "Vpn";
                case VpnGatewayType.ExpressRoute:
                    return "ExpressRoute";
                    // A value other than 0 or 1, only reachable by casting, returns null.
                    default : return null;
            }
        }

        internal static VpnGatewayType? ParseVpnGatewayType(this string value)
        {
            // Exact match only: "VPN" or "expressroute" returns null.
            switch( value )
            {
                case "Vpn":
                    return VpnGatewayType.Vpn;
                case "ExpressRoute":
                    return VpnGatewayType.ExpressRoute;
                default: return default(VpnGatewayType?);
            }
        }
    }
}
