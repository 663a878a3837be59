/*
 * Lists snapshot states as they are exchanged in JSON through StringEnumConverter and the
 * EnumMember text. Capturing is member 0 and is therefore the default for an unassigned field.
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
    /// Defines values for SnapshotState.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SnapshotState
    {
        [EnumMember(Value = "Capturing")]
        Capturing,
        [EnumMember(Value = "Failed")]
        Failed,
        [EnumMember(Value = "Ready")]
        Ready,
        [EnumMember(Value = "Deleted")]
        Deleted,
        [EnumMember(Value = "HardDeleted")]
        HardDeleted,
        /// <summary>
        /// Moving is the last member, with value 5. Values added after it leave the existing
        /// integers unchanged.
        /// </summary>
        [EnumMember(Value = "Moving")]
        Moving
    }
}
