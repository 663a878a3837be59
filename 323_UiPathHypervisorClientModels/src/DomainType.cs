/*
 * Enumerates the three domain types; StringEnumConverter together with each EnumMember value makes
 * Newtonsoft.Json exchange the listed strings in JSON instead of the integers 0, 1 and 2.
 */
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for DomainType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DomainType
    {
        [EnumMember(Value = "OnPremActiveDirectory")]
        OnPremActiveDirectory = 0,
        [EnumMember(Value = "AzureActiveDirectory")]
        AzureActiveDirectory = 1,
        [EnumMember(Value = "AzureActiveDirectoryDomainService")]
        AzureActiveDirectoryDomainService = 2
    }
}
