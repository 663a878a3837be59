/*
 * Translates TenantProvisioningState values to and from text through two switches that list the
 * same four names, so adding a state means editing both. The nullable serializer passes null
 * through and hands other values to the non-nullable one. Neither direction throws; anything
 * unmatched comes back as null.
 */
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class TenantProvisioningStateEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this TenantProvisioningState? value)
        {
            // Without the cast this call would bind to this same nullable overload and recurse,
            // since a nullable value does not convert implicitly to the plain enum.
            return value == null ? null : ((TenantProvisioningState) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this TenantProvisioningState value)
        {
            switch(value)
            {
                case TenantProvisioningState.Enabled:
                    return "Enabled";
                case TenantProvisioningState.Disabled:
                    return "Disabled";
                case TenantProvisioningState.Deleted:
                    return "Deleted";
                case TenantProvisioningState.Deleting:
                    return "Deleting";
            }
            // Only an undefined value, such as one cast from an arbitrary integer, gets here and
            // serializes as null.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static TenantProvisioningState? ParseTenantProvisioningState(this string value)
        {
            switch(value)
            {
                // Case-sensitive: "enabled" or a null string falls to default, so a null result
                // means the text was missing or unrecognised.
                case "Enabled":
                    return TenantProvisioningState.Enabled;
                case "Disabled":
                    return TenantProvisioningState.Disabled;
                case "Deleted":
                    return TenantProvisioningState.Deleted;
                case "Deleting":
                    return TenantProvisioningState.Deleting;
                default:
                    return null;
            }
        }
    }
}
