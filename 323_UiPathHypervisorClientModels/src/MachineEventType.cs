/*
 * Maps machine event values to and from JSON text. The StringEnumConverter on the enum makes
 * Newtonsoft.Json write each member as the string in its EnumMember attribute rather than as a
 * number, and read that string back into the member. A JSON string that matches none of the listed
 * values fails to deserialize, so every value the service may send needs a member here.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for MachineEventType.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum MachineEventType
    {
        /// <summary>
        /// Members carry no explicit numbers, so their integer values follow declaration order from
        /// 0 (VMCreate is 0, VMDelete is 1). Only code that casts or stores the integer depends on
        /// that order; JSON uses the attribute text instead.
        /// </summary>
        [EnumMember(Value = "VMCreate")]
        VMCreate,
        [EnumMember(Value = "VMDelete")]
        VMDelete,
        [EnumMember(Value = "VMStart")]
        VMStart,
        [EnumMember(Value = "VMStop")]
        VMStop,
        [EnumMember(Value = "VMDeleteRequested")]
        VMDeleteRequested,
        [EnumMember(Value = "VMCreating")]
        VMCreating,
        [EnumMember(Value = "VMCreated")]
        VMCreated,
        [EnumMember(Value = "VMDeleting")]
        VMDeleting,
        [EnumMember(Value = "VMDeleted")]
        VMDeleted,
        [EnumMember(Value = "VMStopping")]
        VMStopping,
        [EnumMember(Value = "VMStopped")]
        VMStopped,
        [EnumMember(Value = "VMStarting")]
        VMStarting,
        [EnumMember(Value = "VMStarted")]
        VMStarted,
        [EnumMember(Value = "RdpEnabling")]
        RdpEnabling,
        [EnumMember(Value = "RdpEnabled")]
        RdpEnabled,
        [EnumMember(Value = "RdpDisabling")]
        RdpDisabling,
        [EnumMember(Value = "RdpDisabled")]
        RdpDisabled,
        [EnumMember(Value = "RobotInstalling")]
        RobotInstalling,
        [EnumMember(Value = "RobotInstalled")]
        RobotInstalled,
        [EnumMember(Value = "RobotConnecting")]
        RobotConnecting,
        [EnumMember(Value = "RobotConnected")]
        RobotConnected,
        [EnumMember(Value = "RobotDisconnecting")]
        RobotDisconnecting,
        [EnumMember(Value = "RobotDisconnected")]
        RobotDisconnected,
        [EnumMember(Value = "ResettingAdminCredentials")]
        ResettingAdminCredentials,
        /// <summary>
        /// The attribute text is what travels on the wire. Renaming the member leaves the JSON
        /// unchanged, but editing this string changes both what is sent and what is accepted.
        /// </summary>
        [EnumMember(Value = "ResettedAdminCredentials")]
        ResettedAdminCredentials,
        [EnumMember(Value = "MachineSnapshotCapturing")]
        MachineSnapshotCapturing,
        [EnumMember(Value = "MachineSnapshotCaptured")]
        MachineSnapshotCaptured,
        [EnumMember(Value = "MachineMaintenancePreparing")]
        MachineMaintenancePreparing,
        [EnumMember(Value = "MachineMaintenanceReady")]
        MachineMaintenanceReady,
        [EnumMember(Value = "MachineMaintenanceEnding")]
        MachineMaintenanceEnding,
        [EnumMember(Value = "MachineMaintenanceEnded")]
        MachineMaintenanceEnded
    }
}
