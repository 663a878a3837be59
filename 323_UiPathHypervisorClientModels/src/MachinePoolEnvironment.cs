/*
 * Defines whether a machine pool runs production or testing work, and converts the value to and
 * from its JSON string. The enum serializes through StringEnumConverter using the EnumMember
 * names. The extensions map the same names by hand, returning null instead of throwing on null or
 * unrecognized input.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for MachinePoolEnvironment.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MachinePoolEnvironment
    {
        [EnumMember(Value = "Production")]
        Production = 0,
        [EnumMember(Value = "Testing")]
        Testing = 1
    }
    internal static partial class MachinePoolEnvironmentEnumExtension
    {
        internal static string ToSerializedValue(this MachinePoolEnvironment? value)
        {
            // Null yields null; otherwise the unwrapped value goes through the switch overload.
            return value == null ? null : ((MachinePoolEnvironment)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this MachinePoolEnvironment value)
        {
            switch( value )
            {
                case MachinePoolEnvironment.Production:
                    return "Production";
                case MachinePoolEnvironment.Testing:
                    return "Testing";
                    // An undefined value such as (MachinePoolEnvironment)2 returns null.
                    default : return null;
            }
        }

        internal static MachinePoolEnvironment? ParseMachinePoolEnvironment(this string value)
        {
            // Only the exact strings "Production" and "Testing" map back; any other text,
            // including different casing, returns null.
            switch( value )
            {
                case "Production":
                    return MachinePoolEnvironment.Production;
                case "Testing":
                    return MachinePoolEnvironment.Testing;
                default: return default(MachinePoolEnvironment?);
            }
        }
    }
}
