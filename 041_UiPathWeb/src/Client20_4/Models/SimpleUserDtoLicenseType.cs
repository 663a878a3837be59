/*
 * Enumerates nine user license kinds and converts between each member and its text name.
 * ToSerializedValue renders a member, and its nullable overload passes null through.
 * ParseSimpleUserDtoLicenseType maps an exact name back to a member. The switch cases repeat the
 * EnumMember values, so adding a member means updating the enum, its attribute and both switches
 * together.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Defines values for SimpleUserDtoLicenseType.
    /// </summary>
    public enum SimpleUserDtoLicenseType
    {
        /// <summary>
        /// With no explicit values, members number 0 to 8 in this order: NonProduction is 0 and
        /// TestAutomation is 8.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMember(Value = "NonProduction")]
        NonProduction,
        [global::System.Runtime.Serialization.EnumMember(Value = "Attended")]
        Attended,
        [global::System.Runtime.Serialization.EnumMember(Value = "Unattended")]
        Unattended,
        [global::System.Runtime.Serialization.EnumMember(Value = "Studio")]
        Studio,
        [global::System.Runtime.Serialization.EnumMember(Value = "Development")]
        Development,
        [global::System.Runtime.Serialization.EnumMember(Value = "StudioX")]
        StudioX,
        [global::System.Runtime.Serialization.EnumMember(Value = "Headless")]
        Headless,
        [global::System.Runtime.Serialization.EnumMember(Value = "StudioPro")]
        StudioPro,
        [global::System.Runtime.Serialization.EnumMember(Value = "TestAutomation")]
        TestAutomation
    }
    internal static class SimpleUserDtoLicenseTypeEnumExtension
    {
        internal static string ToSerializedValue(this SimpleUserDtoLicenseType? value)
        {
            // The value is unwrapped only after the null check, so a null argument never touches
            // .Value and simply returns null.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this SimpleUserDtoLicenseType value)
        {
            switch( value )
            {
                case SimpleUserDtoLicenseType.NonProduction:
                    return @"NonProduction";
                case SimpleUserDtoLicenseType.Attended:
                    return @"Attended";
                case SimpleUserDtoLicenseType.Unattended:
                    return @"Unattended";
                case SimpleUserDtoLicenseType.Studio:
                    return @"Studio";
                case SimpleUserDtoLicenseType.Development:
                    return @"Development";
                case SimpleUserDtoLicenseType.StudioX:
                    return @"StudioX";
                case SimpleUserDtoLicenseType.Headless:
                    return @"Headless";
                case SimpleUserDtoLicenseType.StudioPro:
                    return @"StudioPro";
                case SimpleUserDtoLicenseType.TestAutomation:
                    return @"TestAutomation";
            }
            // Any number outside 0 to 8 that is cast to this enum matches no case and returns null
            // instead of throwing.
            return null;
        }

        internal static SimpleUserDtoLicenseType? ParseSimpleUserDtoLicenseType(this string value)
        {
            // A switch on a string uses exact ordinal comparison, so "studiox" or "Studio X" does
            // not match StudioX and falls through to null.
            switch( value )
            {
                case @"NonProduction":
                    return SimpleUserDtoLicenseType.NonProduction;
                case @"Attended":
                    return SimpleUserDtoLicenseType.Attended;
                case @"Unattended":
                    return SimpleUserDtoLicenseType.Unattended;
                case @"Studio":
                    return SimpleUserDtoLicenseType.Studio;
                case @"Development":
                    return SimpleUserDtoLicenseType.Development;
                case @"StudioX":
                    return SimpleUserDtoLicenseType.StudioX;
                case @"Headless":
                    return SimpleUserDtoLicenseType.Headless;
                case @"StudioPro":
                    return SimpleUserDtoLicenseType.StudioPro;
                case @"TestAutomation":
                    return SimpleUserDtoLicenseType.TestAutomation;
            }
            // Null input, an empty string and unknown names all end here, so a null result means
            // the text was not recognised.
            return null;
        }
    }
}
