/*
 * Lists the display states of a machine feature, which StringEnumConverter serializes as the
 * EnumMember text, so JSON carries "Enabling" rather than 0.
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
    /// Defines values for MachineFeatureDisplayState.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum MachineFeatureDisplayState
    {
        [EnumMember(Value = "Enabling")]
        Enabling,
        [EnumMember(Value = "Enabled")]
        Enabled,
        [EnumMember(Value = "Disabled")]
        Disabled,
        [EnumMember(Value = "Disabling")]
        Disabling,
        /// <summary>
        /// Failed is declared last, so its integer value is 4. Appending new members keeps earlier
        /// numbers stable, while inserting members shifts them.
        /// </summary>
        [EnumMember(Value = "Failed")]
        Failed
    }
}
