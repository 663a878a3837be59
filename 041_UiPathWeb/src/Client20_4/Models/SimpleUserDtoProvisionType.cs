/*
 * Defines the two provisioning modes, Manual and Automatic, and converts them to and from their
 * exact names. The nullable overload maps null to null before delegating.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Defines values for SimpleUserDtoProvisionType.
    /// </summary>
    public enum SimpleUserDtoProvisionType
    {
        /// <summary>
        /// Manual is 0 and Automatic is 1, taken from declaration order.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMember(Value = "Manual")]
        Manual,
        [global::System.Runtime.Serialization.EnumMember(Value = "Automatic")]
        Automatic
    }
    internal static class SimpleUserDtoProvisionTypeEnumExtension
    {
        internal static string ToSerializedValue(this SimpleUserDtoProvisionType? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this SimpleUserDtoProvisionType value)
        {
            switch( value )
            {
                case SimpleUserDtoProvisionType.Manual:
                    return @"Manual";
                case SimpleUserDtoProvisionType.Automatic:
                    return @"Automatic";
            }
            // Only a cast number other than 0 or 1 reaches this line, yielding null.
            return null;
        }

        internal static SimpleUserDtoProvisionType? ParseSimpleUserDtoProvisionType(this string value)
        {
            // Parsing is case-sensitive, so "manual", null or any other text returns null rather
            // than throwing.
            switch( value )
            {
                case @"Manual":
                    return SimpleUserDtoProvisionType.Manual;
                case @"Automatic":
                    return SimpleUserDtoProvisionType.Automatic;
            }
            return null;
        }
    }
}
