/*
 * Enumerates a domain's status; StringEnumConverter and the EnumMember values make Newtonsoft.Json
 * write and read these names rather than the integers 0 to 2.
 */
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for DomainInfoStatus.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DomainInfoStatus
    {
        [EnumMember(Value = "Pending")]
        Pending = 0,
        [EnumMember(Value = "Verified")]
        Verified = 1,
        [EnumMember(Value = "Faulted")]
        Faulted = 2
    }
}
