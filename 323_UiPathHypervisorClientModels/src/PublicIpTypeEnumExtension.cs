using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines extensions for enum.
    /// </summary>
    internal static class PublicIpTypeEnumExtension
    {
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this PublicIpType? value)
        {
            // Null in gives null out, so an unset type is never sent as a default value.
            return value == null ? null : ((PublicIpType) value).ToSerializedValue();
        }
        
        /// <summary>
        /// Serializes the value.
        /// </summary>
        /// <param name="value">Value to serialize.</param>
        /// <returns>Serialized value.</returns>
        internal static string ToSerializedValue(this PublicIpType value)
        {
            // These strings must stay in step with ParsePublicIpType, or a value written and read
            // back would come back as null.
            switch(value)
            {
                case PublicIpType.Dynamic:
                    return "Dynamic";
                case PublicIpType.Static:
                    return "Static";
            }
            // A value outside the named members, such as a cast integer, gives null instead of
            // throwing.
            return null;
        }
        
        /// <summary>
        /// Deserializes the value.
        /// </summary>
        /// <param name="value">Value to deserialize.</param>
        /// <returns>Deserialized value.</returns>
        internal static PublicIpType? ParsePublicIpType(this string value)
        {
            // The match is exact and case-sensitive, so "static" is not recognized.
            switch(value)
            {
                case "Dynamic":
                    return PublicIpType.Dynamic;
                case "Static":
                    return PublicIpType.Static;
                default:
                    // Any other string, including null or empty, gives null rather than an error.
                    return null;
            }
        }
    }
}
