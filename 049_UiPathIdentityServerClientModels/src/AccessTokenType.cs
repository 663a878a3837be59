namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for AccessTokenType; serialized as the names that AccessTokenTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AccessTokenType
    {
        [EnumMember(Value = "jwt")]
        Jwt,
        [EnumMember(Value = "reference")]
        Reference
    }
}
