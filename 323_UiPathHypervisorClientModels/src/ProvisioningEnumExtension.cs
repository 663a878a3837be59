using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class ProvisioningEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this Provisioning? value)
        {
            // A null input gives null rather than a string, so callers can pass an unset nullable
            // value through without checking it first.
            return value == null ? null : ((Provisioning) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this Provisioning value)
        {
            switch(value)
            {
                // Each returned string must match the service's spelling exactly, and
                // ParseProvisioning below must accept the same strings so a value survives a round
                // trip.
                case Provisioning.Auto:
                    return "Auto";
                case Provisioning.Manual:
                    return "Manual";
                case Provisioning.External:
                    return "External";
            }
            // An enum value not listed above, such as a number cast to Provisioning, serializes to
            // null instead of throwing.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static Provisioning? ParseProvisioning(this string value)
        {
            // Matching is exact and case-sensitive, so "auto" or " Auto" falls to the default
            // branch.
            switch(value)
            {
                case "Auto":
                    return Provisioning.Auto;
                case "Manual":
                    return Provisioning.Manual;
                case "External":
                    return Provisioning.External;
                default:
                    // Unknown, null or empty input gives null rather than an exception, which
                    // leaves the caller to treat an unrecognized value as absent.
                    return null;
            }
        }
    }
}
