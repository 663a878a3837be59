/*
 * Enumerates the scaling profile kinds and converts them to and from JSON strings.
 * ScalingProfile.ProfileType and ScalingProfileRobotUnitPricing.ScalingProfile both hold this enum
 * without being nullable, so an unset one reads as CostEfficient. The extension methods mirror the
 * EnumMember names and return null for anything unknown.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for ScalingProfileType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScalingProfileType
    {
        /// <summary>
        /// Value 0, so it is what an unassigned non-nullable ScalingProfileType holds.
        /// </summary>
        [EnumMember(Value = "CostEfficient")]
        CostEfficient = 0,
        [EnumMember(Value = "Balanced")]
        Balanced = 1,
        [EnumMember(Value = "Fast")]
        Fast = 2,
        [EnumMember(Value = "Always")]
        Always = 3,
        [EnumMember(Value = "Custom")]
        Custom = 4
    }
    internal static partial class ScalingProfileTypeEnumExtension
    {
        internal static string ToSerializedValue(this ScalingProfileType? value)
        {
            // Null passes through as null; a set value is unwrapped and given to the switch
            // overload.
            return value == null ? null : ((ScalingProfileType)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this ScalingProfileType value)
        {
            switch( value )
            {
                case ScalingProfileType.CostEfficient:
                    return "CostEfficient";
                case ScalingProfileType.Balanced:
                    return "Balanced";
                case ScalingProfileType.Fast:
                    return "Fast";
                case ScalingProfileType.Always:
                    return "Always";
                case ScalingProfileType.Custom:
                    return "Custom";
                    // Values outside 0 to 4, such as (ScalingProfileType)9, return null rather
                    // than a number.
                    default : return null;
            }
        }

        internal static ScalingProfileType? ParseScalingProfileType(this string value)
        {
            // Exact, case-sensitive match; for example, "Custom" gives Custom, while "custom" or
            // null gives null.
            switch( value )
            {
                case "CostEfficient":
                    return ScalingProfileType.CostEfficient;
                case "Balanced":
                    return ScalingProfileType.Balanced;
                case "Fast":
                    return ScalingProfileType.Fast;
                case "Always":
                    return ScalingProfileType.Always;
                case "Custom":
                    return ScalingProfileType.Custom;
                default: return default(ScalingProfileType?);
            }
        }
    }
}
