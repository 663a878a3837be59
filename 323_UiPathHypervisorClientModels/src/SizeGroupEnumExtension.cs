using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class SizeGroupEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this SizeGroup? value)
        {
            // An unset size gives null rather than a string.
            return value == null ? null : ((SizeGroup) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this SizeGroup value)
        {
            // These four strings must match ParseSizeGroup exactly, so that any member written out
            // reads back as the same member.
            switch(value)
            {
                case SizeGroup.XSmall:
                    return "XSmall";
                case SizeGroup.Small:
                    return "Small";
                case SizeGroup.Medium:
                    return "Medium";
                case SizeGroup.Large:
                    return "Large";
            }
            // A SizeGroup value that is not one of the named members serializes to null.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static SizeGroup? ParseSizeGroup(this string value)
        {
            // The match is exact and case-sensitive; "xsmall" or "X-Small" gives null.
            switch(value)
            {
                case "XSmall":
                    return SizeGroup.XSmall;
                case "Small":
                    return SizeGroup.Small;
                case "Medium":
                    return SizeGroup.Medium;
                case "Large":
                    return SizeGroup.Large;
                default:
                    // Null, empty or unknown text gives null instead of throwing.
                    return null;
            }
        }
    }
}
