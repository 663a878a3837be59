/*
 * Defines three cost profiles and converts them to and from strings equal to their member names.
 * Null stands for "no value" in both directions.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// The members take the implicit values 0, 1 and 2, so default(CostProfile) is Balanced.
    /// </summary>
    public enum CostProfile
    {
        /// <summary>
        /// Enum member Balanced
        /// </summary>
        Balanced,

        /// <summary>
        /// Enum member Fast
        /// </summary>
        Fast,

        /// <summary>
        /// Enum member Always
        /// </summary>
        Always
    }

    internal static class CostProfileEnumExtension
    {
        internal static string ToSerializedValue(this CostProfile? value)
        {
            // A null input returns null instead of throwing; a non-null value is unwrapped and
            // passed to the non-nullable overload.
            return value == null ? null : ((CostProfile)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this CostProfile value)
        {
            switch (value)
            {
                case CostProfile.Balanced: return "Balanced"; 
                case CostProfile.Fast: return "Fast"; 
                case CostProfile.Always: return "Always"; 
            }
            // Reached only for numbers outside the three members, such as (CostProfile)7, which
            // serialize to null.
            return null;
        }

        internal static CostProfile? ParseCostProfile(this string value)
        {
            // Matching is exact and case-sensitive: "Fast" parses, while "fast", an empty string
            // or null return null.
            switch (value)
            {
                case "Balanced": return CostProfile.Balanced; 
                case "Fast": return CostProfile.Fast; 
                case "Always": return CostProfile.Always; 
                default: return null;
            }
        }
    }
}
