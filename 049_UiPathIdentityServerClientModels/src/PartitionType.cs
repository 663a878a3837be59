namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for PartitionType; serialized as the names that PartitionTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PartitionType
    {
        [EnumMember(Value = "host")]
        Host,
        [EnumMember(Value = "organization")]
        Organization
    }
}
