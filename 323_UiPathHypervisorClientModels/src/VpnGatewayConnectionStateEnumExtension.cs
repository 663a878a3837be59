using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class VpnGatewayConnectionStateEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this VpnGatewayConnectionState? value)
        {
            // Null in gives null out.
            return value == null ? null : ((VpnGatewayConnectionState) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this VpnGatewayConnectionState value)
        {
            // These strings must match ParseVpnGatewayConnectionState; peerings use this same enum
            // as well.
            switch(value)
            {
                case VpnGatewayConnectionState.Connecting:
                    return "Connecting";
                case VpnGatewayConnectionState.Failed:
                    return "Failed";
                case VpnGatewayConnectionState.Connected:
                    return "Connected";
            }
            // A value that is not one of the named members gives null.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static VpnGatewayConnectionState? ParseVpnGatewayConnectionState(this string value)
        {
            // The match is exact and case-sensitive.
            switch(value)
            {
                case "Connecting":
                    return VpnGatewayConnectionState.Connecting;
                case "Failed":
                    return VpnGatewayConnectionState.Failed;
                case "Connected":
                    return VpnGatewayConnectionState.Connected;
                default:
                    // Unknown, null or empty text gives null rather than an exception.
                    return null;
            }
        }
    }
}
