namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for TokenExpiration; serialized as the names that TokenExpirationEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TokenExpiration
    {
        [EnumMember(Value = "sliding")]
        Sliding,
        [EnumMember(Value = "absolute")]
        Absolute
    }
}
