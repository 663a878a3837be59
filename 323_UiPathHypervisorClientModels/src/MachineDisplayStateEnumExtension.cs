/*
 * Defines the twelve machine display states used by Machine.State and converts each to and from a
 * string identical to its member name. Unknown input in either direction yields null rather than
 * an exception.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using System;
    /// <summary>
    /// Defines values for MachineDisplayState.
    /// </summary>
    public enum MachineDisplayState
    {
        /// <summary>
        /// Enum member Provisioning
        /// </summary>
        Provisioning,
        /// <summary>
        /// Enum member Starting
        /// </summary>
        Starting,
        /// <summary>
        /// Enum member Running
        /// </summary>
        Running,
        /// <summary>
        /// Enum member Stopping
        /// </summary>
        Stopping,
        /// <summary>
        /// Enum member Stopped
        /// </summary>
        Stopped,
        /// <summary>
        /// Enum member Deleting
        /// </summary>
        Deleting,
        /// <summary>
        /// Enum member Deleted
        /// </summary>
        Deleted,
        /// <summary>
        /// Enum member ProvisioningFailed
        /// </summary>
        ProvisioningFailed,
        /// <summary>
        /// Enum member Capturing
        /// </summary>
        Capturing,
        /// <summary>
        /// Enum member Disabled
        /// </summary>
        Disabled,
        /// <summary>
        /// Enum member Failed
        /// </summary>
        Failed,
        /// <summary>
        /// Enum member PendingDisabled
        /// </summary>
        PendingDisabled,
    }
    /// <summary>
    /// Pairs a serializer with a parser. For every defined member x,
    /// ParseMachineDisplayState(x.ToSerializedValue()) returns x; for example, PendingDisabled
    /// becomes "PendingDisabled" and parses back to PendingDisabled.
    /// </summary>
    internal static class MachineDisplayStateEnumExtension
    {
        /// <summary>
        /// A null state serializes to null; a non-null one is unwrapped and passed to the overload
        /// below.
        /// </summary>
        internal static string ToSerializedValue(this MachineDisplayState? value)  =>     value == null ? null : ((MachineDisplayState)value).ToSerializedValue();
        internal static string ToSerializedValue(this MachineDisplayState value)
        {
            // The members take implicit values in declaration order, from Provisioning at 0 to
            // PendingDisabled at 11. Any int in that range, once cast, matches one case here.
            switch( value )
            {
                case MachineDisplayState.Provisioning:
                    return "Provisioning";
                case MachineDisplayState.Starting: 
                    return "Starting";
                case MachineDisplayState.Running: 
                    return "Running";
                case MachineDisplayState.Stopping: 
                    return "Stopping";
                case MachineDisplayState.Stopped: 
                    return "Stopped";
                case MachineDisplayState.Deleting: 
                    return "Deleting";
                case MachineDisplayState.Deleted: 
                    return "Deleted";
                // ProvisioningFailed and Failed are separate members with separate strings, and
                // neither is ever written as the other.
                case MachineDisplayState.ProvisioningFailed: 
                    return "ProvisioningFailed";
                case MachineDisplayState.Capturing: 
                    return "Capturing";
                case MachineDisplayState.Disabled: 
                    return "Disabled";
                case MachineDisplayState.Failed: 
                    return "Failed";
                // PendingDisabled and Disabled likewise serialize to distinct strings.
                case MachineDisplayState.PendingDisabled: 
                    return "PendingDisabled";
            }
            // Only a value outside 0 to 11, such as (MachineDisplayState)12, misses every case and
            // returns null.
            return null;
        }
        internal static MachineDisplayState? ParseMachineDisplayState(this string value)
        {
            // Matching is exact and case-sensitive, so "running", " Running" or null all fall
            // through to the default branch.
            switch( value )
            {
                case "Provisioning": 
                    return MachineDisplayState.Provisioning;
                case "Starting": 
                    return MachineDisplayState.Starting;
                case "Running": 
                    return MachineDisplayState.Running;
                case "Stopping": 
                    return MachineDisplayState.Stopping;
                case "Stopped": 
                    return MachineDisplayState.Stopped;
                case "Deleting": 
                    return MachineDisplayState.Deleting;
                case "Deleted": 
                    return MachineDisplayState.Deleted;
                // "ProvisioningFailed" is compared as a whole string; it never parses as
                // Provisioning.
                case "ProvisioningFailed": 
                    return MachineDisplayState.ProvisioningFailed;
                case "Capturing": 
                    return MachineDisplayState.Capturing;
                case "Disabled": 
                    return MachineDisplayState.Disabled;
                case "Failed": 
                    return MachineDisplayState.Failed;
                case "PendingDisabled": 
                    return MachineDisplayState.PendingDisabled;
                default: 
                    // Here default is default(MachineDisplayState?), which is null, not
                    // Provisioning. Callers can therefore tell an unrecognized string from a
                    // machine whose state really is Provisioning.
                    return default;
            }
        }
    }
}
