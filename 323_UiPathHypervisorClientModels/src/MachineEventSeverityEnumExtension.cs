/*
 * Defines the Success and Failure event severities and their string forms, which equal the member
 * names. MachineEvent holds one as a nullable EventSeverity.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using System;
    /// <summary>
    /// Defines values for MachineEventSeverity.
    /// </summary>
    public enum MachineEventSeverity
    {
        /// <summary>
        /// Enum member Success
        /// </summary>
        Success,
        /// <summary>
        /// Enum member Failure
        /// </summary>
        Failure,
    }
    internal static class MachineEventSeverityEnumExtension
    {
        /// <summary>
        /// A null severity stays null; a present value goes through the switch in the overload
        /// below.
        /// </summary>
        internal static string ToSerializedValue(this MachineEventSeverity? value)  =>     value == null ? null : ((MachineEventSeverity)value).ToSerializedValue();
        internal static string ToSerializedValue(this MachineEventSeverity value)
        {
            switch( value )
            {
                case MachineEventSeverity.Success:
                    return "Success";
                case MachineEventSeverity.Failure: 
                    return "Failure";
            }
            // Reached only for an undefined value such as (MachineEventSeverity)2, which gives
            // null.
            return null;
        }
        internal static MachineEventSeverity? ParseMachineEventSeverity(this string value)
        {
            switch( value )
            {
                case "Success": 
                    return MachineEventSeverity.Success;
                case "Failure": 
                    return MachineEventSeverity.Failure;
                default: 
                    // An unmatched string, including lower-case "success" or null, returns
                    // default(MachineEventSeverity?), which is null, so unknown text is never read
                    // as Success.
                    return default;
            }
        }
    }
}
