/*
 * Converts MachineEventType values, the type stored in MachineEvent.EventType, to and from
 * strings. Each of the 31 cases writes and reads a string identical to its member name, and
 * anything unmatched yields null in both directions.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using System;
    /// <summary>
    /// The two switches must be edited together. A member present in only one of them serializes to
    /// a string that parses back as null, or has a string that parses but never serializes.
    /// </summary>
    internal static class MachineEventTypeEnumExtension
    {
        /// <summary>
        /// A missing event type serializes to null; a present one is unwrapped and passed to the
        /// non-nullable overload.
        /// </summary>
        internal static string ToSerializedValue(this MachineEventType? value)  =>     value == null ? null : ((MachineEventType)value).ToSerializedValue();
        internal static string ToSerializedValue(this MachineEventType value)
        {
            // The cases come in groups of related steps. For example, VMCreate, VMCreating and
            // VMCreated are three distinct members with three distinct strings, and none is an
            // alias of another.
            switch( value )
            {
                case MachineEventType.VMCreate:
                    return "VMCreate";
                case MachineEventType.VMDelete: 
                    return "VMDelete";
                case MachineEventType.VMStart: 
                    return "VMStart";
                case MachineEventType.VMStop: 
                    return "VMStop";
                // VMDeleteRequested has its own member and string, separate from VMDelete,
                // VMDeleting and VMDeleted.
                case MachineEventType.VMDeleteRequested: 
                    return "VMDeleteRequested";
                case MachineEventType.VMCreating: 
                    return "VMCreating";
                case MachineEventType.VMCreated: 
                    return "VMCreated";
                case MachineEventType.VMDeleting: 
                    return "VMDeleting";
                case MachineEventType.VMDeleted: 
                    return "VMDeleted";
                case MachineEventType.VMStopping: 
                    return "VMStopping";
                case MachineEventType.VMStopped: 
                    return "VMStopped";
                case MachineEventType.VMStarting: 
                    return "VMStarting";
                case MachineEventType.VMStarted: 
                    return "VMStarted";
                // The RDP cases spell the prefix "Rdp", not "RDP", and the parser below matches
                // that casing exactly.
                case MachineEventType.RdpEnabling: 
                    return "RdpEnabling";
                case MachineEventType.RdpEnabled: 
                    return "RdpEnabled";
                case MachineEventType.RdpDisabling: 
                    return "RdpDisabling";
                case MachineEventType.RdpDisabled: 
                    return "RdpDisabled";
                // The robot cases cover installing, installed, connecting, connected,
                // disconnecting and disconnected, each written as a separate string.
                case MachineEventType.RobotInstalling: 
                    return "RobotInstalling";
                case MachineEventType.RobotInstalled: 
                    return "RobotInstalled";
                case MachineEventType.RobotConnecting: 
                    return "RobotConnecting";
                case MachineEventType.RobotConnected: 
                    return "RobotConnected";
                case MachineEventType.RobotDisconnecting: 
                    return "RobotDisconnecting";
                case MachineEventType.RobotDisconnected: 
                    return "RobotDisconnected";
                case MachineEventType.ResettingAdminCredentials: 
                    return "ResettingAdminCredentials";
                // "ResettedAdminCredentials" is written exactly as spelled here. The parser
                // expects the same spelling, so the two must stay in step or that member's round
                // trip ends in null.
                case MachineEventType.ResettedAdminCredentials: 
                    return "ResettedAdminCredentials";
                // Snapshot and maintenance events keep the "Machine" prefix in their strings; for
                // example, MachineSnapshotCaptured becomes "MachineSnapshotCaptured", not
                // "SnapshotCaptured".
                case MachineEventType.MachineSnapshotCapturing: 
                    return "MachineSnapshotCapturing";
                case MachineEventType.MachineSnapshotCaptured: 
                    return "MachineSnapshotCaptured";
                case MachineEventType.MachineMaintenancePreparing: 
                    return "MachineMaintenancePreparing";
                case MachineEventType.MachineMaintenanceReady: 
                    return "MachineMaintenanceReady";
                case MachineEventType.MachineMaintenanceEnding: 
                    return "MachineMaintenanceEnding";
                case MachineEventType.MachineMaintenanceEnded: 
                    return "MachineMaintenanceEnded";
            }
            // Only a value that matches none of the 31 cases returns null here, for instance a
            // number cast to MachineEventType that is not one of the listed members.
            return null;
        }
        /// <summary>
        /// This is the inverse of the serializer: for each of the 31 listed members x,
        /// ParseMachineEventType(x.ToSerializedValue()) returns x.
        /// </summary>
        internal static MachineEventType? ParseMachineEventType(this string value)
        {
            // The string switch uses ordinal, case-sensitive equality, so "vmcreate" or "VMCreate
            // " with a trailing space does not match.
            switch( value )
            {
                case "VMCreate": 
                    return MachineEventType.VMCreate;
                case "VMDelete": 
                    return MachineEventType.VMDelete;
                case "VMStart": 
                    return MachineEventType.VMStart;
                case "VMStop": 
                    return MachineEventType.VMStop;
                case "VMDeleteRequested": 
                    return MachineEventType.VMDeleteRequested;
                case "VMCreating": 
                    return MachineEventType.VMCreating;
                case "VMCreated": 
                    return MachineEventType.VMCreated;
                case "VMDeleting": 
                    return MachineEventType.VMDeleting;
                case "VMDeleted": 
                    return MachineEventType.VMDeleted;
                case "VMStopping": 
                    return MachineEventType.VMStopping;
                case "VMStopped": 
                    return MachineEventType.VMStopped;
                case "VMStarting": 
                    return MachineEventType.VMStarting;
                case "VMStarted": 
                    return MachineEventType.VMStarted;
                // Text such as "RDPEnabled" misses this case because of its casing and returns
                // null.
                case "RdpEnabling": 
                    return MachineEventType.RdpEnabling;
                case "RdpEnabled": 
                    return MachineEventType.RdpEnabled;
                case "RdpDisabling": 
                    return MachineEventType.RdpDisabling;
                case "RdpDisabled": 
                    return MachineEventType.RdpDisabled;
                case "RobotInstalling": 
                    return MachineEventType.RobotInstalling;
                case "RobotInstalled": 
                    return MachineEventType.RobotInstalled;
                case "RobotConnecting": 
                    return MachineEventType.RobotConnecting;
                case "RobotConnected": 
                    return MachineEventType.RobotConnected;
                case "RobotDisconnecting": 
                    return MachineEventType.RobotDisconnecting;
                case "RobotDisconnected": 
                    return MachineEventType.RobotDisconnected;
                case "ResettingAdminCredentials": 
                    return MachineEventType.ResettingAdminCredentials;
                case "ResettedAdminCredentials": 
                    return MachineEventType.ResettedAdminCredentials;
                case "MachineSnapshotCapturing": 
                    return MachineEventType.MachineSnapshotCapturing;
                case "MachineSnapshotCaptured": 
                    return MachineEventType.MachineSnapshotCaptured;
                // The maintenance strings run Preparing, Ready, Ending and Ended, and each maps
                // back to its own member.
                case "MachineMaintenancePreparing": 
                    return MachineEventType.MachineMaintenancePreparing;
                case "MachineMaintenanceReady": 
                    return MachineEventType.MachineMaintenanceReady;
                case "MachineMaintenanceEnding": 
                    return MachineEventType.MachineMaintenanceEnding;
                case "MachineMaintenanceEnded": 
                    return MachineEventType.MachineMaintenanceEnded;
                default: 
                    // Here default is default(MachineEventType?), which is null. Null, empty or
                    // unknown strings therefore give no event type, rather than whichever member
                    // has the value 0.
                    return default;
            }
        }
    }
}
