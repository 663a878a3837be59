/*
 * Gives the tenant provisioning states, sent as JSON strings through StringEnumConverter. Enabled
 * is member 0, so a TenantProvisioningState field that is never assigned holds Enabled rather than
 * an empty or unknown state.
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
    /// Defines values for TenantProvisioningState.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum TenantProvisioningState
    {
        [EnumMember(Value = "Enabled")]
        Enabled,
        [EnumMember(Value = "Disabled")]
        Disabled,
        [EnumMember(Value = "Deleted")]
        Deleted,
        [EnumMember(Value = "Deleting")]
        Deleting
    }
}
