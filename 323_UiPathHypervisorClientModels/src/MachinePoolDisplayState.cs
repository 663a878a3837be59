/*
 * Defines whether a machine pool is shown as enabled or disabled, and converts it to and from JSON
 * text. StringEnumConverter handles model serialization through the EnumMember values. The
 * extension methods repeat that mapping and yield null for null, unknown or undefined inputs.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for MachinePoolDisplayState.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MachinePoolDisplayState
    {
        [EnumMember(Value = "Enabled")]
        Enabled = 0,
        [EnumMember(Value = "Disabled")]
        Disabled = 1
    }
    internal static partial class MachinePoolDisplayStateEnumExtension
    {
        internal static string ToSerializedValue(this MachinePoolDisplayState? value)
        {
            // A null state gives null; a set state is unwrapped and handed to the switch overload.
            return value == null ? null : ((MachinePoolDisplayState)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this MachinePoolDisplayState value)
        {
            switch( value )
            {
                case MachinePoolDisplayState.Enabled:
                    return "Enabled";
                case MachinePoolDisplayState.Disabled:
                    return "Disabled";
                    // Values beyond 0 and 1, which only a cast can produce, return null.
                    default : return null;
            }
        }

        internal static MachinePoolDisplayState? ParseMachinePoolDisplayState(this string value)
        {
            // Case-sensitive exact match: "Enabled" gives Enabled, while "enabled" or null gives
            // null.
            switch( value )
            {
                case "Enabled":
                    return MachinePoolDisplayState.Enabled;
                case "Disabled":
                    return MachinePoolDisplayState.Disabled;
                default: return default(MachinePoolDisplayState?);
            }
        }
    }
}
