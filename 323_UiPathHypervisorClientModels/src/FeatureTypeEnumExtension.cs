/*
 * Lists the three machine feature kinds and maps each to and from a string identical to its member
 * name. MachineFeature stores one of them as its required, non-nullable featureType.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Rdp has the value 0, so a MachineFeature built with its parameterless constructor reports
    /// Rdp until a value is assigned.
    /// </summary>
    public enum FeatureType
    {
        /// <summary>
        /// Enum member Rdp
        /// </summary>
        Rdp,

        /// <summary>
        /// Enum member ResetAdminCredentials
        /// </summary>
        ResetAdminCredentials,

        /// <summary>
        /// Enum member RobotConnection
        /// </summary>
        RobotConnection
    }

    internal static class FeatureTypeEnumExtension
    {
        internal static string ToSerializedValue(this FeatureType? value)
        {
            // Null passes through as null; a present value is handled by the overload below.
            return value == null ? null : ((FeatureType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this FeatureType value)
        {
            switch (value)
            {
                case FeatureType.Rdp: return "Rdp"; 
                case FeatureType.ResetAdminCredentials: return "ResetAdminCredentials"; 
                case FeatureType.RobotConnection: return "RobotConnection"; 
            }
            // Only an undefined number such as (FeatureType)3 misses every case and produces null.
            return null;
        }

        internal static FeatureType? ParseFeatureType(this string value)
        {
            // Matching is case-sensitive, so "rdp", null or any unknown string yields null instead
            // of an exception.
            switch (value)
            {
                case "Rdp": return FeatureType.Rdp; 
                case "ResetAdminCredentials": return FeatureType.ResetAdminCredentials; 
                case "RobotConnection": return FeatureType.RobotConnection; 
                default: return null;
            }
        }
    }
}
