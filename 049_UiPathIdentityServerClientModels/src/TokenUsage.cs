namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for TokenUsage; serialized as the names that TokenUsageEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TokenUsage
    {
        [EnumMember(Value = "reUse")]
        ReUse,
        [EnumMember(Value = "oneTimeOnly")]
        OneTimeOnly
    }
}
