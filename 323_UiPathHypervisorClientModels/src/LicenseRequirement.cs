/*
 * Lists the license a machine needs and maps it to and from its wire string. The wire name of
 * Windows10Pro differs from its identifier, so JSON holds the EnumMember value. Both hand-written
 * converters use that same spelling.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for LicenseRequirement.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LicenseRequirement
    {
        [EnumMember(Value = "None")]
        None = 0,
        /// <summary>
        /// StringEnumConverter writes this member as "Windows_10_pro", not as its identifier.
        /// </summary>
        [EnumMember(Value = "Windows_10_pro")]
        Windows10Pro = 1
    }
    internal static partial class LicenseRequirementEnumExtension
    {
        internal static string ToSerializedValue(this LicenseRequirement? value)
        {
            return value == null ? null : ((LicenseRequirement)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this LicenseRequirement value)
        {
            switch( value )
            {
                case LicenseRequirement.None:
                    return "None";
                case LicenseRequirement.Windows10Pro:
                    // The wire spelling has underscores and a lower-case "pro"; ToString() would
                    // give "Windows10Pro", which ParseLicenseRequirement does not accept.
                    return "Windows_10_pro";
                    default : return null;
            }
        }

        internal static LicenseRequirement? ParseLicenseRequirement(this string value)
        {
            switch( value )
            {
                case "None":
                    return LicenseRequirement.None;
                // Only the exact string "Windows_10_pro" maps back; "Windows10Pro" or
                // "windows_10_pro" returns null.
                case "Windows_10_pro":
                    return LicenseRequirement.Windows10Pro;
                default: return default(LicenseRequirement?);
            }
        }
    }
}
