/*
 * Maps each of the five MachineFeatureDisplayState members to a string spelled exactly like the
 * member name, and maps those strings back. Both directions return null for input they do not
 * recognize, and the nullable overload hands its value to the plain one.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    internal static class MachineFeatureDisplayStateEnumExtension
    {
        internal static string ToSerializedValue(this MachineFeatureDisplayState? value)
        {
            // A null input gives null without reaching the switch; any other value goes through
            // the non-nullable overload below.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this MachineFeatureDisplayState value)
        {
            switch( value )
            {
                case MachineFeatureDisplayState.Enabling:
                    return "Enabling";
                case MachineFeatureDisplayState.Enabled:
                    return "Enabled";
                case MachineFeatureDisplayState.Disabled:
                    return "Disabled";
                case MachineFeatureDisplayState.Disabling:
                    return "Disabling";
                case MachineFeatureDisplayState.Failed:
                    return "Failed";
            }
            // Reached only by a value outside the five cases, such as an integer cast to the enum,
            // so callers get null rather than an exception.
            return null;
        }

        internal static MachineFeatureDisplayState? ParseMachineFeatureDisplayState(this string value)
        {
            // Matching is exact and case-sensitive, so "enabled" or " Enabled" falls through and
            // returns null.
            switch( value )
            {
                case "Enabling":
                    return MachineFeatureDisplayState.Enabling;
                case "Enabled":
                    return MachineFeatureDisplayState.Enabled;
                case "Disabled":
                    return MachineFeatureDisplayState.Disabled;
                case "Disabling":
                    return MachineFeatureDisplayState.Disabling;
                case "Failed":
                    return MachineFeatureDisplayState.Failed;
            }
            return null;
        }
    }
}
