namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ConfigurationValueType; serialized as the names that ConfigurationValueTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConfigurationValueType
    {
        [EnumMember(Value = "string")]
        String,
        [EnumMember(Value = "number")]
        Number,
        [EnumMember(Value = "choice")]
        Choice,
        [EnumMember(Value = "boolean")]
        Boolean,
        [EnumMember(Value = "section")]
        Section,
        [EnumMember(Value = "secret")]
        Secret
    }
}
